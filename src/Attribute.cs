namespace PMisuseAn
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// [Serializable] lets BinaryFormatter write an Attribute as part of a larger object graph,
    /// including every relation list and the attributes those lists reference.
    /// </summary>
    [Serializable]
    public class Attribute
    {
        /// <summary>
        /// An unset sensitivityLevel reads as veryLow, the enum's zero value.
        /// </summary>
        public enum Sensitivity { veryLow, low, medium, high, veryHigh };

        public enum Obfuscation { AccuratePrecise, AccurateImprecise, InaccuratePrecise, InccurateImprecise };

        private string name_;

        private string literalType_;

        private bool personallyIdentifiable_;
        private bool isPrivate_;

        private List<Attribute> implied_from_;
        private List<Attribute> implied_to_;


        private List<Attribute> symmetry_;


        private List<Attribute> implied_from_inv_;
        private List<Attribute> implied_to_inv_;

        private List<Attribute> symmetry_inv_;
        private List<String> aggregation_statements_;

        private List<String> domain_;
        private List<String> type_of_;


        private string category_;
        private string description_;
        private string clusterName_;
        private String activeDomain_;
        private String Value_;
        

        private Sensitivity sensitivityLevel_;
        private Obfuscation obfuscationLevel_;

        /// <summary>
        /// Creates every list empty so the add methods work at once. The string fields stay null
        /// and the flags stay false until they are set.
        /// </summary>
        public Attribute()
        {
            implied_from_ = new List<Attribute>();
            implied_to_ = new List<Attribute>();

            symmetry_ = new List<Attribute>();



            aggregation_statements_ = new List<String>();

            implied_from_inv_ = new List<Attribute>();
            implied_to_inv_ = new List<Attribute>();

            symmetry_inv_ = new List<Attribute>();



            domain_ = new List<String>();

            type_of_ = new List<String>();

        }



        public Attribute.Obfuscation obfuscationLevel
        {
            get { return this.obfuscationLevel_; }
            set { this.obfuscationLevel_ = value; }
        }

        public Attribute.Sensitivity sensitivityLevel
        {
            get { return this.sensitivityLevel_; }
            set { this.sensitivityLevel_ = value; }
        }

        public String clusterName
        {
            get { return this.clusterName_; }
            set { this.clusterName_ = value; }
        }


        public String description
        {
            get { return this.description_; }
            set { this.description_ = value; }
        }

        public String category
        {
            get { return this.category_; }
            set { this.category_ = value; }
        }


        public bool isPrivate
        {
            get { return this.isPrivate_; }
            set { this.isPrivate_ = value; }
        }

        public bool personallyIdentifiable
        {
            get { return this.personallyIdentifiable_; }
            set { this.personallyIdentifiable_ = value; }
        }



        /// <summary>
        /// Returns the stored list itself, so callers that add to it skip both the duplicate and
        /// the name checks of the add methods.
        /// </summary>
        public List<Attribute> symmetry
        {
            get { return this.symmetry_; }
        }

        public List<Attribute> symmetry_inv
        {
            get { return this.symmetry_inv_; }
        }


        /// <summary>
        /// Appends without any duplicate check, so adding the same attribute twice lists it twice.
        /// </summary>
        public void addSymmetry(Attribute att)
        {
            symmetry_.Add(att);
        }


        /// <summary>
        /// Adds att to the inverse list only when no forward symmetry entry has the same name,
        /// using case-sensitive string Equals. For example, if symmetry_ holds an attribute named
        /// "age", another "age" is ignored and "dob" is appended. Entries already in symmetry_inv_
        /// are not checked. A forward entry with a null name throws NullReferenceException.
        /// </summary>
        public void addSymmetryInv(Attribute att)
        {
            bool found = false;

            foreach (Attribute symmetry_1 in symmetry_)
            {
                if (symmetry_1.name.Equals(att.name))
                {
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                symmetry_inv_.Add(att);
            }
        }


        /// <summary>
        /// Stores the given list reference, not a copy. If null is passed, the field stays null and
        /// later add calls throw.
        /// </summary>
        public void setSymmetry(List<Attribute> symmetryAtts)
        {
            symmetry_ = symmetryAtts;
        }

        public void setSymmetryInv(List<Attribute> symmetryInvAtts)
        {
            symmetry_inv_ = symmetryInvAtts;
        }




        public List<Attribute> implied_from
        {
            get { return this.implied_from_; }
        }


        public List<Attribute> implied_from_inv
        {
            get { return this.implied_from_inv_;}
        }


        public void addImpliedFrom(Attribute att)
        {
            implied_from_.Add(att);
        }

        /// <summary>
        /// Uses the same name filter as addSymmetryInv, checked against implied_from_ and not
        /// against the inverse list.
        /// </summary>
        public void addImpliedFromInv(Attribute att)
        {
            bool found = false;

            foreach (Attribute imp_from_inv in implied_from_)
            {
                if (imp_from_inv.name.Equals(att.name))
                {
                    found = true;
                    break;

                }
            }

            if (!found)
            {
                implied_from_inv_.Add(att);
            }

        }




        public void setImpliedFrom(List<Attribute> implied_from)
        {
            implied_from_ = implied_from;
        }

        public void setImpliedFromInv(List<Attribute> implied_from_inv)
        {
            implied_from_inv_ = implied_from_inv;
        }


        public List<Attribute> implied_to
        {
            get { return this.implied_to_; }
        }

        public List<Attribute> implied_to_inv
        {
            get { return this.implied_to_inv_; }
        }

        public void addImpliedTo(Attribute implied_to)
        {
            implied_to_.Add(implied_to);
        }



        /// <summary>
        /// Uses the same name filter, checked against implied_to_, and appends repeats that are
        /// already in implied_to_inv_.
        /// </summary>
        public void addImpliedToInv(Attribute att)
        {
            bool found = false;

            foreach (Attribute imp_to in implied_to_)
            {
                if (imp_to.name.Equals(att.name))
                {
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                implied_to_inv_.Add(att);
            }

        }


        public void setImpliedTo(List<Attribute> implied_to)
        {
            implied_to_ = implied_to;
        }

        public void setImpliedToInv(List<Attribute> implied_to_inv)
        {
            implied_to_inv_ = implied_to_inv;
        }



        public void addAggregationStatement(String agg_statement)
        {
            aggregation_statements_.Add(agg_statement);

        }


        public List<String> aggregation_statements
        {
            get { return this.aggregation_statements_; }
        }

        public void setAggregationStatements(List<String> agg_statements)
        {
            aggregation_statements_ = agg_statements;
        }


        /// <summary>
        /// Unlike the other add methods, this one drops exact duplicates. Adding "health" twice
        /// leaves one entry, but "Health" is kept separately because the comparison is
        /// case-sensitive.
        /// </summary>
        public void addDomain(String domain_s)
        {
            bool found = false;

            foreach (String domain in domain_)
            {
                if (domain.Equals(domain_s))
                {
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                domain_.Add(domain_s);
            }
        }

        public List<String> domain
        {
            get { return this.domain_; }
        }

        public void setDomain(List<String> domain)
        {
            domain_ = domain;
        }



        /// <summary>
        /// No duplicate check here, unlike addDomain.
        /// </summary>
        public void addTypeOf(String type_of_s)
        {
            type_of_.Add(type_of_s);
        }

        public List<String> type_of
        {
            get { return this.type_of_; }
        }

        public void setTypeOf(List<String> type_of)
        {
            type_of_ = type_of;
        }

        public String literalType
        {
            get { return this.literalType_; }
            set { this.literalType_ = value; }
        }


        
        /// <summary>
        /// The inverse add methods match attributes by this value, so set it before the attribute
        /// goes into any forward list.
        /// </summary>
        public String name
        {
            get { return this.name_; }
            set { this.name_ = value; }
        }


        public String activeDomain
        {
            get { return this.activeDomain_; }
            set { this.activeDomain_ = value; }
        }


        public String attributeValue
        {
            get { return this.Value_; }
            set { this.Value_ = value; }
        }





    }
}
