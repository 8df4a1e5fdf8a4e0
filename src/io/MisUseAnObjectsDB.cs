namespace PMisuseAn.io
{
    using System;
    using Attribute = PMisuseAn.Attribute;
    using System.Collections.Generic;
    using System.Linq;

    using System.Data.Linq;

    using PMisuseAn.behaviour.model;
    using PMisuseAn.behaviour.adaptation;
    /// <summary>
    /// Description of MisUseAnObjectsDB.
    /// </summary>
    public class MisUseAnObjectsDB
    {
        /// <summary>
        /// Single LINQ to SQL context shared by every caller of this class for the whole process.
        /// Every method here that touches storage does so through the serialisation engines rather
        /// than through this context.
        /// </summary>
        private static MisuseAnDataContext db = new MisuseAnDataContext();

        /// <summary>
        /// the sequence number of the next adaptation description
        /// </summary>
        private static int adaptationSeqNo = 1;

        /// <summary>
        /// list of aggregation statements
        /// </summary>
        private static List<string> allRelatedAggregationStatements;

        #region Operation on Actor Database Operations
        /// <summary>
        /// Retrieves all the actors from the database
        /// </summary>
        /// <param name="clusterName">this is a domain cluster name</param>
        /// <returns></returns>
        public static List<string> loadActorNames(string clusterName)
        {
            // The names returned here are the keys that loadActor and
            // ActorSerialisationEngine.deSerialiseActorDB accept for this cluster.
            List<string> actorsList = ActorSerialisationEngine.getActorsList(clusterName);
            return actorsList;
        }

        /// <summary>
        /// Loads an actor from the database, using its name/by finding its name
        /// if the actor is not found in the database, null is returned.
        /// </summary>
        /// <param name="actorName"></param>
        /// <returns></returns>
        public static Actor loadActor(string actorName, string clusterName)
        {
            // The stored record wraps the actor. A missing record gives null, and the caller gets
            // null back.
            ActorDB actorDB = ActorSerialisationEngine.deSerialiseActorDB(clusterName, actorName);
            if (actorDB != null)
            {
                Actor actor = actorDB.actor;
                return actor;
            }
            else
                return null;
        }

        /// <summary>
        /// Retrieve all the actors from the database
        /// </summary>
        /// <returns></returns>
        public static List<Actor> loadAllActorsFull(string clusterName)
        {
            // The result has one entry per stored name, in list order. An entry can be null if a
            // name is listed but its record no longer deserialises.
            List<Actor> actors = new List<Actor>();
            List<String> actorNames = loadActorNames(clusterName);
            Actor actor;
            foreach (String actN in actorNames)
            {
                actor = loadActor(actN, clusterName);
                actors.Add(actor);
            }
            return actors;
        }

        /// <summary>
        /// This method adds an actor into the database.
        /// </summary>
        /// <param name="actor"></param>
        public static void addActor(Actor actor, string clusterName)
        {
            // Attributes must be written first. addActorDB is the only path here that creates the
            // actor record when it is missing. addActorRole does nothing for an actor that is not
            // stored yet, so an actor with no attributes has its roles dropped.
            foreach (Attribute a in actor.attributes)
            {
                // Each call reloads and rewrites the whole actor record, so an actor with n
                // attributes and m roles is read and written n + m times.
                addActorDB(a, actor.name, clusterName);
            }

            // By this point the actor record exists, as long as the actor had at least one
            // attribute.
            foreach (String r in actor.roles)
            {
                addActorRole(r, actor.name, clusterName);
               
            }
        }

        /// <summary>
        /// This method deletes an actor from the database.
        /// </summary>
        /// <param name="actorName"    : the actor name to delete.</param>
        public static void deleteActor(string actorName, string clusterName)
        {
            // deleteActorRoles rewrites the actor with an empty role list. The next line then
            // removes that record, so after this method no actor record remains.
            deleteActorRoles(actorName, clusterName);
            ActorSerialisationEngine.deleteActorDB(actorName, clusterName);
        }

        /// <summary>
        /// This method deletes all roles associated to an actor in the database.
        /// </summary>
        /// <param name="actorName     : the actor name.</param>
        private static void deleteActorRoles(string actorName, string clusterName)
        {
            // This returns null when there is no stored record, and then nothing is deleted or
            // rewritten.
            Actor actor = loadActor(actorName,clusterName);
            if (actor != null)
            {
                // The stored record is removed before the edited actor is written back under the
                // same name and cluster. Between these two steps the actor exists only in memory.
                ActorSerialisationEngine.deleteActorDB(actorName, clusterName);
                
                actor.setRoles(new List<String>());

                ActorDB actorDB = new ActorDB(actor);
                // This is keyed by actor.clusterName, not by the clusterName argument, so the two
                // are expected to match.
                ActorSerialisationEngine.serialise(actor.name, actor.clusterName, actorDB);
            }
        }

        /// <summary>
        /// This method deletes an actor role from the database.
        /// </summary>
        /// <param name="actorName  : the actor name.</param>
        /// <param name="roleName   : the role name to delete.</param>
        public static void deleteActorRole(string actorName, string roleName, string clusterName)
        {
            // This uses the same read, delete and rewrite sequence as the other actor edits. The
            // record is rewritten even when the role is not present.
            Actor actor = loadActor(actorName,clusterName);
            if (actor != null)
            {
                ActorSerialisationEngine.deleteActorDB(actorName, clusterName);
                // Only the first matching role is removed. The break must follow the removal,
                // because changing the list and then continuing the foreach would throw
                // InvalidOperationException.
                foreach (string r in actor.roles)
                {
                    if (r.Equals(roleName))
                    {
                        actor.removeRole(roleName);
                        break;
                    }
                }
                ActorDB actorDB = new ActorDB(actor);
                ActorSerialisationEngine.serialise(actor.name, actor.clusterName, actorDB);
            }
        }

        /// /// <summary>
        /// This method deletes an actor attribute from the database.
        /// </summary>
        /// <param name="actorName       : the actor name.</param>
        /// <param name="attributeName   : the attribute name to delete.</param>
        public static void deleteActor(string actorName, string attributeName, string clusterName)
        {
            // This overload removes one attribute by name from a single actor.
            // deleteActorAttribute with three arguments does the same, but without the null check
            // on the loaded actor.
            Actor actor = loadActor(actorName,clusterName);
            if ( actor != null)
            {
                ActorSerialisationEngine.deleteActorDB(actorName, clusterName);
                // Only the first attribute with this name is removed. Removing inside the foreach
                // is only legal because the loop breaks at once.
                foreach (Attribute a in actor.attributes)
                {
                    if (a.name.Equals(attributeName))
                    {
                        actor.attributes.Remove(a);
                        break;
                    }
                }
                ActorDB actorDB = new ActorDB(actor);
                ActorSerialisationEngine.serialise(actor.name, actor.clusterName, actorDB);

            }
            
        }       

        #endregion

        #region Operation on Aggregation Statements Database Operations


        /// <summary>
        /// This method deletes an aggregation statement from the database.
        /// </summary>
        /// <param name="statement  : the aggregation statement to delete.</param>
        public static void deleteAggregationStatement(string statement, string clusterName)
        {
            // Stored aggregation statements are keyed by an identifier that can differ from the
            // statement text. Each record must therefore be deserialised and its text compared.
            List<string> aggStatementsList = AttributeAggregationStatementSerialisationEngine.getAggregationStatementsList(clusterName);
            foreach (string att_s in aggStatementsList)
            {
                // A record that fails to deserialise is skipped rather than treated as a mismatch.
                AttributeAggregationStatementDB aggStatementDB = AttributeAggregationStatementSerialisationEngine.deSerialiseAttAggStatementDB(clusterName, att_s);
                if (aggStatementDB != null)
                {
                    // The comparison is exact and case-sensitive. Only the first record with this
                    // text is deleted, so duplicates stored under other keys survive.
                    if (aggStatementDB.aggregationStatement.Equals(statement))
                    {
                        AttributeAggregationStatementSerialisationEngine.deleteAttributeAggregationDB(att_s, clusterName);
                        break;
                    }
                }
            }

        }
        #endregion

        #region Operation on Policy Statements Database Operations


        /// <summary>
        /// This method deletes an policy statement from the database.
        /// </summary>
        /// <param name="statement  : the policy statement to delete.</param>
        public static void deletePolicyStatement(string statement, string transmissionPrinciple, string clusterName)
        {
            // The transmissionPrinciple argument takes no part in matching. The first policy whose
            // statement text is equal is deleted, whatever its principle.
            List<string> policyStatementsList = PolicyStatementSerialisationEngine.getPolicyStatementsList(clusterName);
           
            foreach (string att_s in policyStatementsList)
            {
                PolicyStatementDB policyStatementDB = PolicyStatementSerialisationEngine.deSerialisePolicyStatementDB(clusterName, att_s);
                if (policyStatementDB != null)
                {
                    // The comparison is exact. Only one record is removed per call.
                    if (policyStatementDB.policyStatement.Equals(statement))
                    {
                        PolicyStatementSerialisationEngine.deletePolicyStatementDB(att_s, clusterName);
                        break;
                    }
                }
            }

        }
        #endregion

        #region MADP Operational Actor and Attribute Database Operations

        /// <summary>
        /// This method updates an acotr attribute value in the database. 
        /// There is an underlying assumption that only actor attributes can be dynamically updated by a running system.
        /// </summary>
        /// <param name="actorName"               : the actor name.</param>
        /// <param name="actorAttributeName       : the actor attribute name to be updated.</param>
        /// <param name="isPrivateAttribute"         : false ordinarily, but at runtime, the actor attribute is set private to varify a reflector agent.</param>
        /// <param name="clusterName"                : the domain cluster name</param>

        private static void updateActorDB(string actorName, string attName, string isPrivateAttribute, string clusterName)
        {
            // When the actor is missing, this does nothing. The isPrivateAttribute argument is not
            // read.
            Actor actor = loadActor(actorName,clusterName);
            if (actor != null)
            {
                // This follows the usual order of delete and then rewrite. If the attribute name
                // is not stored, loadAttributeFull returns null, and that null is what gets added
                // to the actor.
                ActorSerialisationEngine.deleteActorDB(actorName, clusterName);
                Attribute attribute = loadAttributeFull(attName,clusterName);
                actor.addAttribute(attribute);

                ActorDB actorDB = new ActorDB(actor);

                ActorSerialisationEngine.serialise(actor.name, actor.clusterName, actorDB);
            }
            
        }       

        /// <summary>
        /// This method adds an actor role property in the database.
        /// </summary>
        /// <param name="roleName            : the actor role associated with the attribute.</param>
        /// <param name="actorName           : the actor which plays the specified role.</param>
        private static void addActorRole(string roleName, string actorName, string clusterName)
        {
            // The role is only added to an actor that already has a stored record. For an unknown
            // actor the call is silently a no-op.
            Actor actor = loadActor(actorName,clusterName);
            if (actor != null)
            {
                ActorSerialisationEngine.deleteActorDB(actorName, clusterName);
                // Whether a repeated role is stored twice depends on Actor.addRole.
                actor.addRole(roleName);

                
                ActorDB actorDB = new ActorDB(actor);                

                ActorSerialisationEngine.serialise(actor.name, actor.clusterName, actorDB);
            }
        }

        /// <summary>
        /// This method adds an actor attribute in the database.
        /// </summary>
        /// <param name="att                : the attribute to add.</param>
        /// <param name="actorName          : the actor which has the property.</param>
        private static void addActorDB(Attribute att, string actorName, string clusterName)
        {
            // The actor record is created on first use. A new actor takes its name and cluster
            // from the arguments, so later keys line up with the ones used here.
            Actor actor = loadActor(actorName, clusterName);
            if (actor == null)
            {
                actor = new Actor();
                actor.name = actorName;
                actor.clusterName = clusterName;
                actor.addAttribute(att);
                ActorDB actorDB = new ActorDB(actor);                

                ActorSerialisationEngine.serialise(actor.name, actor.clusterName, actorDB);
            }
            else
            {
                // Unlike the other actor edits, this branch does not delete the stored record
                // before serialising. The write under the same name has to replace it.
                actor.addAttribute(att);
                ActorDB actorDB = new ActorDB(actor);                
                ActorSerialisationEngine.serialise(actor.name, actor.clusterName, actorDB);
            }
        }
        #endregion

        #region Operational Attribute Database Operations

        /// <summary>
        /// This method checks that an operational attribute has been inserted into the database.
        /// </summary>
        /// <param name="att">the operational attribute</param>
        /// <returns></returns>
        private static bool attExist(Attribute att, string clusterName)
        {
            // This is an exact, case-sensitive name match against the stored attribute keys. It
            // returns false for an empty list.
            List<String> attributesList = AttributeSerialisationEngine.getAttributesList(clusterName);

            bool attChk = false;
            foreach (string att_s in attributesList)
            {
                if (att_s.Equals(att.name))
                {
                    attChk = true;
                    break;
                }
            }
            return attChk;
        }


        /// <summary>
        /// This method updates an operational attribute in the database.
        /// </summary>
        /// <param name="att">the operational attribute</param>
        public static void updateAttributeDB(Attribute u_attribute, string clusterName)
        {
            // This is an update only. An attribute whose name is not already stored is not written
            // at all. Use addAttributeDB when it may be new.
            List<String> attributesList = AttributeSerialisationEngine.getAttributesList(clusterName);

            foreach (string att_s in attributesList)
            {
                if (att_s.Equals(u_attribute.name))
                {
                    // The old record is removed before the new one is written under the same key.
                    // Between the two steps the attribute is absent.
                    AttributeSerialisationEngine.deleteAttributeDB(att_s, clusterName);

                    AttributeDB attDB = new AttributeDB(u_attribute);
                    AttributeSerialisationEngine.serialise(att_s, clusterName, attDB);
                    break;

                }
            }
        }

        /// <summary>
        /// This method adds an operational attribute in the database.
        /// </summary>
        /// <param name="att">the operational attribute</param>
        public static void addAttributeDB(Attribute s_attribute,string clusterName)
        {

            // This is an upsert. An existing name is replaced, and a new name is written once by
            // the block below.
            List<String> attributesList = AttributeSerialisationEngine.getAttributesList(clusterName);
            bool attChk = false;
            foreach (string att_s in attributesList)
            {
                if (att_s.Equals(s_attribute.name))
                {
                    attChk = true;
                    // This replaces the stored record with the passed-in object as a whole, so any
                    // fields it lacks are lost rather than merged.
                    AttributeSerialisationEngine.deleteAttributeDB(att_s, clusterName);
                    AttributeDB attDB = new AttributeDB(s_attribute);
                    AttributeSerialisationEngine.serialise(att_s, clusterName, attDB);
                    break;

                }
            }

            // This write happens only for names not seen in the loop, so one name never gets two
            // writes in one call.
            if (!attChk)
            {
                AttributeDB attDB = new AttributeDB(s_attribute);
                AttributeSerialisationEngine.serialise(s_attribute.name, clusterName, attDB);
            }

            // Every aggregation statement carried by the attribute is registered at cluster level.
            // addAggregationStatement skips text that is already stored, so repeating this does
            // not duplicate.
            foreach (string as_s in s_attribute.aggregation_statements)
            {
                 addAggregationStatement(as_s, clusterName);

            } 

        }

        /// <summary>
        /// This method adds an operational attribute in the database.
        /// </summary>
        /// <param name="att">the operational attribute</param>
        private static void addAttributeDB(Attribute att, string actorName, string clusterName)
        {
            // This has the same upsert rules as the public overload. The actorName argument is not
            // read.
            List<String> attributesList = AttributeSerialisationEngine.getAttributesList(clusterName);
            bool attChk = false;
            foreach (string att_s in attributesList)
            {
                if (att_s.Equals(att.name))
                {
                    attChk = true;
                    AttributeSerialisationEngine.deleteAttributeDB(att_s, clusterName);
                    AttributeDB attDB = new AttributeDB(att);
                    AttributeSerialisationEngine.serialise(att_s, clusterName, attDB);
                    break;

                }
            }

            if (!attChk)
            {
                AttributeDB attDB = new AttributeDB(att);
                AttributeSerialisationEngine.serialise(att.name, clusterName, attDB);
            }

            foreach (string as_s in att.aggregation_statements)
            {
                addAggregationStatement(as_s, clusterName);

            }   
        }

        /// <summary>
        /// This method adds an attribute aggregation statement in the database.
        /// </summary>
        /// <param name="att_agg_s : the aggregation statement</param>
        public static void addAggregationStatement(string att_agg_s, string clusterName)
        {
            // Duplicate detection is by exact statement text, not by key. Every stored record must
            // deserialise to a non-null value, or the loop throws.
            List<String> aggStatementsList = AttributeAggregationStatementSerialisationEngine.getAggregationStatementsList(clusterName);
            bool attChk = false;
            foreach (String as_s in aggStatementsList)
            {
                AttributeAggregationStatementDB aggStatementDB = AttributeAggregationStatementSerialisationEngine.deSerialiseAttAggStatementDB(clusterName, as_s);
                if (aggStatementDB.aggregationStatement.Equals(att_agg_s))
                {
                    attChk = true;
                    break;
                }
            }
            

            if (!attChk)
            {
                // New statements get their key from the serialisation engine. This method does not
                // choose it.
                AttributeAggregationStatementDB attAggDB = new AttributeAggregationStatementDB(att_agg_s);
                AttributeAggregationStatementSerialisationEngine.serialise(attAggDB, clusterName);
            }
        }

        /// <summary>
        /// This method adds a policy statement in the database.
        /// </summary>
        /// <param name="policy_s : the policy statement</param>
        public static void addPolicyStatement(string policy_s, string transmissionPrinciple, string clusterName)
        {
            // Duplicate detection compares statement text only. Adding the same statement with a
            // different transmission principle is therefore ignored, and the first principle
            // stored is kept.
            List<String> policyStatementsList = PolicyStatementSerialisationEngine.getPolicyStatementsList(clusterName);
            bool attChk = false;
            foreach (String as_s in policyStatementsList)
            {
                PolicyStatementDB policyStatementDB = PolicyStatementSerialisationEngine.deSerialisePolicyStatementDB(clusterName, as_s);
                if (policyStatementDB.policyStatement.Equals(policy_s))
                {
                    attChk = true;
                    break;
                }
            }


            if (!attChk)
            {
                // A random 10-character identifier becomes the policy ID that
                // loadAllPolicyStatementsFull exposes as Policy.id.
                string pid = RandomEngine.GetUniqueName(10);
                PolicyStatementDB policyStatementDB = new PolicyStatementDB(policy_s, transmissionPrinciple, pid);
                PolicyStatementSerialisationEngine.serialise(policyStatementDB, clusterName);
            }
        }


        /// <summary>
        /// This method adds or appends a new domain value of an attribute in the database.
        /// </summary>
        /// <param name="att">the operational attribute</param>
        /// <param name="att_domain">the new domain value to be inserted</param>
        /// <param name="clusterName">the domain cluster name</param>
        public static void addAttributeDomain(Attribute att, string att_domain, string clusterName)
        {
            // The caller's Attribute object is changed first and then stored as the whole record.
            // The in-memory copy and the stored copy agree afterwards.
            att.addDomain(att_domain);

            // The attribute must already be stored. attDB is dereferenced below without a null
            // check.
            AttributeDB attDB = AttributeSerialisationEngine.deSerialiseAttributeDB(clusterName, att.name);

            // The record is deleted and rewritten under the same name. The deserialised wrapper is
            // reused, so any other fields it holds are kept.
            AttributeSerialisationEngine.deleteAttributeDB(att.name, clusterName);

            attDB.attribute = att;
            AttributeSerialisationEngine.serialise(att.name, clusterName, attDB);
        }

        /// <summary>
        /// Loads all the aggregation statements of an operational attribute
        /// </summary>
        /// <param name="attribute"></param>
        /// <returns></returns>
        public static void loadAggregateAttributes(Attribute attribute, string clusterName)
        {
            // The shared working list is reset, so statements from an earlier walk do not leak
            // into this attribute's result.
            allRelatedAggregationStatements = new List<string>();
            List<string> allImmediateStatements = loadAllRelatedAggregationStatements(attribute, clusterName);

            // The attribute receives the shared list object itself. A later call to
            // loadAggregateAttributes assigns a new list to the static field, so earlier results
            // are not altered.
            attribute.setAggregationStatements(allImmediateStatements);
        }


        /// <summary>
        /// This method helps to load all immediate aggregation statements
        /// </summary>
        /// <param name="attribute"></param>
        /// <param name="clusterName"></param>
        /// <returns></returns>
        private static List<string> loadAllRelatedAggregationStatements(Attribute attribute, string clusterName)
        {
            // This is a closure walk. It takes every statement that mentions the attribute, adds
            // each unseen one, and explores attributes named in it. The walk ends because a
            // statement already in the list is never expanded twice, and the store holds finitely
            // many.
            List<string> attAggSpecUnscreened = findAttributeAggregateStatements(attribute.name, clusterName);
            foreach (string as_u in attAggSpecUnscreened)
            {
                bool foundOverlap = false;
                // This is a linear duplicate check against everything gathered so far, so it costs
                // O(n²) over the statements collected.
                foreach (string as_s in allRelatedAggregationStatements)
                {
                    if (as_s.Equals(as_u))
                    {
                        foundOverlap = true;
                        break;
                    }
                }
                if (!foundOverlap)
                {
                    allRelatedAggregationStatements.Add(as_u);
                    // Names are found by substring, so a statement mentioning "page" also yields
                    // an attribute named "age" if one exists.
                    List<string> atts = extractAttributesFromAggString(as_u, clusterName);
                    foreach (string a in atts)
                    {
                        // Every name comes from loadAllAttributes, so a stored record exists.
                        // findAttribute would throw on a name with no record.
                        Attribute att = findAttribute(a, clusterName);
                        List<string> attAggSpec = findAttributeAggregateStatements(att.name, clusterName);
                        if (attAggSpec.Count > 0)
                        {
                            loadAllRelatedAggregationStatements(att, clusterName);
                        }
                    }
                }
            }
            // This returns the static list itself rather than a copy.
            return allRelatedAggregationStatements;
        }

        /// <summary>
        /// This method extracts all names of attribute aggregation statement
        /// </summary>
        /// <param name="att_agg">the operational attribute aggregation statement</param>
        /// <returns>the list of attributes in the aggregation statement</returns>
        public static List<string> extractAttributesFromAggString(string att_agg, string clusterName)
        {
            // Every stored attribute in the cluster is loaded on each call, so the cost grows with
            // the attribute count, not with the statement length.
            List<Attribute> attributes = loadAllAttributes(clusterName);

            List<string> atts = new List<string>();
            foreach (Attribute s in attributes)
            {
                // This is plain String.Contains, which is ordinal and case-sensitive. One
                // attribute whose name is part of another's, such as "id" and "userid", is
                // reported for both.
                if (att_agg.Contains(s.name))
                {
                    atts.Add(s.name);
                }
            }
            return atts;
        }


        /// <summary>
        /// This method finds an operational attribute in the database.
        /// </summary>
        /// <param name="attributeName">is the name of the attribute to load</param>
        public static Attribute findAttribute(String attributeName, string clusterName)
        {
            Attribute att = null;

            // A missing record is not handled here, and attDB.attribute throws. loadAttributeFull
            // returns null instead.
            AttributeDB attDB = AttributeSerialisationEngine.deSerialiseAttributeDB(clusterName, attributeName);

            att = attDB.attribute;
            return att;
        }

        /// <summary>
        /// This method finds an operational attribute aggregation statement in the database.
        /// </summary>
        /// <param name="attributeName">is the name of the attribute to load</param>
        /// <param name="clusterName">is the name of the domain cluster</param>
        public static List<string> findAttributeAggregateStatements(String attributeName, string clusterName)
        {
            List<string> attStatemens = new List<string>();
            List<string> aggStatementsList = AttributeAggregationStatementSerialisationEngine.getAggregationStatementsList(clusterName);
            foreach (string as_s in aggStatementsList)
            {
                AttributeAggregationStatementDB attAggDB = AttributeAggregationStatementSerialisationEngine.deSerialiseAttAggStatementDB(clusterName, as_s);
                // This is a substring match, so an attribute named "age" also matches statements
                // that only mention "page". Any statement containing the name is returned, in
                // storage order.
                if (attAggDB.aggregationStatement.Contains(attributeName))
                {
                    attStatemens.Add(attAggDB.aggregationStatement);
                }
            }

            return attStatemens;
        }

        /// <summary>
        /// This method finds all attribute aggregation statement in the database.      
        /// </summary>
        /// <param name="clusterName">is the name of the domain cluster</param>
        public static List<string> loadAllAggregationStatements(string clusterName)
        {
            List<string> attStatemens = new List<string>();

            List<string> aggStatementsList = AttributeAggregationStatementSerialisationEngine.getAggregationStatementsList(clusterName);
            foreach (string as_s in aggStatementsList)
            {
                // Every listed record must deserialise, or this throws.
                AttributeAggregationStatementDB attAggDB = AttributeAggregationStatementSerialisationEngine.deSerialiseAttAggStatementDB(clusterName, as_s);
                attStatemens.Add(attAggDB.aggregationStatement);
            }

            return attStatemens;
        }


        /// <summary>
        /// This method loads all privacy policies from the database
        /// </summary>
        /// <returns></returns>
        public static List<Policy> loadAllPolicyStatementsFull(string clusterName)
        {
            List<Policy> attPolicyStatemens = new List<Policy>();
            List<string> adc_db = PolicyStatementSerialisationEngine.getPolicyStatementsList(clusterName);
            // The list keeps storage order. The policy ID is the random identifier assigned in
            // addPolicyStatement.
            foreach (string p_db in adc_db)
            {
                PolicyStatementDB policyStatementDB = PolicyStatementSerialisationEngine.deSerialisePolicyStatementDB(clusterName, p_db);
                Policy policy = new Policy();
                policy.id = policyStatementDB.policyID;
                policy.clusterName = clusterName;
                policy.statement = policyStatementDB.policyStatement;
                policy.transmissionPrinciple = policyStatementDB.transmissionPrinciple;
                attPolicyStatemens.Add(policy);
            }
            return attPolicyStatemens;
        }

        /// <summary>
        /// This method loads the do-nothing privacy policy from the database
        /// </summary>
        /// <returns></returns>
        public static Policy loadDoNothingPolicy(string clusterName)
        {
            Policy attPolicyStatemen = null;
            List<string> policyStatementList = PolicyStatementSerialisationEngine.getPolicyStatementsList(clusterName);
            foreach (string p_db in policyStatementList)
            {
                PolicyStatementDB policyStatementDB = PolicyStatementSerialisationEngine.deSerialisePolicyStatementDB(clusterName, p_db);
                // "DO[NILL]" is the literal statement text that marks the do-nothing policy. There
                // is no break, so if several records carry it, the last in list order wins. With
                // none, the result is null.
                if (policyStatementDB.policyStatement.Equals("DO[NILL]"))
                {
                    attPolicyStatemen = new Policy();
                    attPolicyStatemen.id = policyStatementDB.policyID;
                    attPolicyStatemen.clusterName = clusterName;
                    attPolicyStatemen.statement = policyStatementDB.policyStatement;
                    attPolicyStatemen.transmissionPrinciple = policyStatementDB.transmissionPrinciple;
                    
                }
            }
            return attPolicyStatemen;
        }

        /// <summary>
        /// This method checks whether an attribute aggregation statement has been inserted.
        /// </summary>
        /// <param name="statement  : the attribute aggregation statement to check.</param>
        /// <param name="clusterName  : the name of the domain cluster.</param>
        private static bool aggregateStatementExist(String statement, string clusterName)
        {
            
            bool retVal = false;
            List<string> aggStatementsList = AttributeAggregationStatementSerialisationEngine.getAggregationStatementsList(clusterName);
            foreach (string as_s in aggStatementsList)
            {
                AttributeAggregationStatementDB attAggDB = AttributeAggregationStatementSerialisationEngine.deSerialiseAttAggStatementDB(clusterName, as_s);
                if (attAggDB.aggregationStatement.Equals(statement))
                {
                    retVal = true;
                    break;
                }
            }
            
            return retVal;
        }

        /// <summary>
        /// This method checks whether a policy statement has been inserted.
        /// </summary>
        /// <param name="statement  : the policy statement to check.</param>
        /// <param name="clusterName  : the name of the domain cluster.</param>
        private static bool policyStatementExist(String statement, string transmissionPrinciple, string clusterName)
        {

            bool retVal = false;
            List<string> policyStatementsList = PolicyStatementSerialisationEngine.getPolicyStatementsList(clusterName);
            foreach (string p_db in policyStatementsList)
            {
                PolicyStatementDB policyStatementDB = PolicyStatementSerialisationEngine.deSerialisePolicyStatementDB(clusterName, p_db);
                // Unlike addPolicyStatement, this check requires both the statement and the
                // transmission principle to match.
                if (policyStatementDB.policyStatement.Equals(statement) && policyStatementDB.transmissionPrinciple.Equals(transmissionPrinciple))
                {
                    retVal = true;
                    break;
                }
            }

            return retVal;
        }

        /// <summary>
        /// This method checks whether an attribute domain constraint has been inserted.
        /// </summary>
        /// <param name="att_name      : the attribute name.</param>
        /// <param name="domain_con    : the domain constraint to check.</param>
        /// <param name="clusterName  : the name of the domain cluster.</param>
        private static bool attributeDomainConstraintExist(string att_name, string domain_con, string clusterName)
        {
            Attribute a = null;
            bool retVal = false;
            // The attribute must be stored, because atDB is not null-checked. The domain check is
            // an exact match.
            AttributeDB atDB = AttributeSerialisationEngine.deSerialiseAttributeDB(clusterName,att_name);
            a = atDB.attribute;
            foreach (string ad in a.domain)
            {
                if (ad.Equals(domain_con))
                {
                    retVal = true;
                    break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// This method checks whether an attribute type of constraint has been inserted.
        /// </summary>
        /// <param name="att_name      : the attribute name.</param>
        /// <param name="parent_att    : the parent  attribute name to check.</param>
        /// <param name="clusterName  : the name of the domain cluster.</param>
        public static bool attributeTypeOfExist(string child_att, string parent_att, string clusterName)
        {
            Attribute a = null;
            bool retVal = false;

            // The child attribute must be stored. This returns true only when parent_att appears
            // exactly in its type_of list.
            AttributeDB atDB = AttributeSerialisationEngine.deSerialiseAttributeDB(clusterName, child_att);
            a = atDB.attribute;
            foreach (string ad in a.type_of)
            {
                if (ad.Equals(parent_att))
                {
                    retVal = true;
                    break;
                }
            }

            return retVal;
        }
        #endregion

        /// <summary>
        /// Loads actor roles
        /// </summary>
        /// <param name="actorName"></param>
        /// <returns></returns>
        public static List<string> loadActorRoles(string actorName, string clusterName)
        {
            // A missing actor throws here instead of returning null.
            ActorDB actorDB = ActorSerialisationEngine.deSerialiseActorDB(clusterName, actorName);
            
            // This is the actor's own role list from the deserialised record. Callers editing it
            // do not change storage until it is serialised again.
            List<string> roleList = actorDB.actor.roles;
            return roleList;

        }

        /// <summary>
        /// This returns all attributes of an Actor
        /// </summary>
        /// <param name="actorName"></param>
        /// <returns></returns>
        private static List<Attribute> loadAttributes(string actorName, string clusterName)
        {
            List<Attribute> attList = new List<Attribute>();
            // A missing actor throws, because actorDB is dereferenced. The attList local is never
            // used.
            ActorDB actorDB = ActorSerialisationEngine.deSerialiseActorDB(clusterName,actorName);
            Actor actor = actorDB.actor;
            return actor.attributes;
        }
        /// <summary>
        /// This method loads an operational attribute with its properties.
        /// </summary>
        /// <param name="att_n">the name of the operational attribute.</param>
        /// <param name="clusterName">the name of the domain cluster.</param>
        public static Attribute loadAttributeFull(string att_n, string clusterName)
        {

            // This is the null-tolerant lookup. It returns null when the attribute is not stored,
            // unlike findAttribute.
            AttributeDB attDB = AttributeSerialisationEngine.deSerialiseAttributeDB(clusterName, att_n);
            if (attDB != null)
            { 
                return attDB.attribute;
            }
            else 
                return null;
        }

        /// <summary>
        /// This method loads all operational attribute names
        /// </summary>
        /// <param name="clusterName">the name of the domain cluster.</param>
        public static List<String> loadAllAttributeNames(string clusterName)
        {
            // Only names are listed here, and no record is deserialised.
            List<String> attributesList = AttributeSerialisationEngine.getAttributesList(clusterName);
       
            return attributesList;
        }

        /// <summary>
        /// This method loads all operational attributes with their properties.
        /// </summary>
        /// <param name="clusterName">the name of the domain cluster.</param>
        public static List<Attribute> loadAllAttributes(string clusterName)
        {
            List<Attribute> attributesResult = new List<Attribute>();
            List<String> attributesList = AttributeSerialisationEngine.getAttributesList(clusterName);

            foreach (String att_s in attributesList)
            {
                // Every listed record must deserialise, or this throws.
                AttributeDB attDB = AttributeSerialisationEngine.deSerialiseAttributeDB(clusterName, att_s);
                attributesResult.Add(attDB.attribute);
            }

            return attributesResult;
        }

        /// <summary>
        /// This method loads all agnet operational attributes with their properties.
        /// </summary>
        /// <param name="clusterName">the name of the domain cluster.</param>
        public static List<Attribute> loadAgentAttributes(string clusterName)
        {
            List<Attribute> attributesResult = new List<Attribute>();
            List<String> attributesList = AttributeSerialisationEngine.getAttributesList(clusterName);

            foreach (String att_s in attributesList)
            {
                AttributeDB attDB = AttributeSerialisationEngine.deSerialiseAttributeDB(clusterName, att_s);

                // Category strings must match exactly, so "agentAttribute" with different casing
                // is not selected. The same rule holds for the other category loaders below.
                if (attDB.attribute.category.Equals("agentAttribute"))
                {
                    attributesResult.Add(attDB.attribute);
                }

            }

            return attributesResult;
        }

        /// <summary>
        /// This method loads all regulatory operational attributes with their properties.
        /// </summary>
        /// <param name="clusterName">the name of the domain cluster.</param>
        public static List<Attribute> loadRegulatoryAttributes(string clusterName)
        {
            List<Attribute> attributesResult = new List<Attribute>();
            List<String> attributesList = AttributeSerialisationEngine.getAttributesList(clusterName);

            foreach (String att_s in attributesList)
            {
                AttributeDB attDB = AttributeSerialisationEngine.deSerialiseAttributeDB(clusterName, att_s);

                if (attDB.attribute.category.Equals("regulatoryAttribute"))
                {
                    attributesResult.Add(attDB.attribute);
                }

            }

            return attributesResult;
        }

        /// <summary>
        /// This method loads all environmental operational attributes with their properties.
        /// </summary>
        /// <param name="clusterName">the name of the domain cluster.</param>
        public static List<Attribute> loadEnvironmentAttributes(string clusterName)
        {
            List<Attribute> attributesResult = new List<Attribute>();
            List<String> attributesList = AttributeSerialisationEngine.getAttributesList(clusterName);

            foreach (String att_s in attributesList)
            {
                AttributeDB attDB = AttributeSerialisationEngine.deSerialiseAttributeDB(clusterName, att_s);

                if (attDB.attribute.category.Equals("environmentalAttribute"))
                {
                    attributesResult.Add(attDB.attribute);
                }

            }

            return attributesResult;
        }

        /// <summary>
        /// This method loads all functional attributes with their properties.
        /// </summary>
        /// <param name="clusterName">the name of the domain cluster.</param>
        public static List<Attribute> loadFunctionalAttributes(string clusterName)
        {
            List<Attribute> attributesResult = new List<Attribute>();
            List<String> attributesList = AttributeSerialisationEngine.getAttributesList(clusterName);

            foreach (String att_s in attributesList)
            {
                AttributeDB attDB = AttributeSerialisationEngine.deSerialiseAttributeDB(clusterName, att_s);

                if (attDB.attribute.category.Equals("functionalAttribute"))
                {
                    attributesResult.Add(attDB.attribute);
                }

            }

            // Besides stored functional attributes, every callable state of every machine in the
            // cluster is exposed as a boolean functional attribute.
            List<string> machines = loadAllmachines(clusterName);

            List<string> stateNames = new List<string>();

            foreach (string machineName in machines)
            {
                // Each name comes from the machine list, so loadAllStates is expected to return
                // non-null.
                List<State> states = loadAllStates(machineName,clusterName);

                foreach (State state in states)
                {
                    if (state.isCallable)
                    {
                        // States with the same name in different machines give one attribute.
                        bool alreadyListed = false;
                        foreach (string s in stateNames)
                        {
                            if (s.Equals(state.name))
                            {
                                alreadyListed = true;
                                break;
                            }
                        }

                        if (!alreadyListed)
                        {
                            stateNames.Add(state.name);
                            // This synthetic attribute is built on the fly and never stored. Its
                            // name equals the state name, and it always has category
                            // "functionalAttribute" and literalType "[boolean]".
                            Attribute attribute = new Attribute();
                            attribute.name = state.name;
                            attribute.clusterName = clusterName;
                            attribute.literalType = "[boolean]";
                            attribute.category = "functionalAttribute";
                            attribute.description = "";
                            attribute.personallyIdentifiable = false;
                            // Stored attributes come first in the result, followed by synthetic
                            // ones. A stored attribute that shares a callable state's name appears
                            // twice.
                            attributesResult.Add(attribute);
                        }
                    }
                }
            }
            return attributesResult;
        }

        /// <summary>
        /// Loads all names for the attributes of an actor
        /// </summary>
        /// <param name="actorName"></param>
        /// <returns></returns>
        private static List<string> loadAttributeNames(string actorName, string clusterName)
        {
            // A missing actor throws. The result keeps the actor's attribute order.
            ActorDB actorDB = ActorSerialisationEngine.deSerialiseActorDB(clusterName, actorName);
            List<String> attNames = new List<string>();
            foreach (Attribute a in actorDB.actor.attributes)
            {
                attNames.Add(a.name);
            }
            return attNames;
        }

        /// <summary>
        /// This method deletes an actor attribute from the database, by searching through all actors
        /// </summary>
        /// <param name="attributeName: the attribute name to delete."></param>
        public static void deleteActorAttribute(string attributeName, string clusterName)
        {
            // This walks every actor in the cluster and removes at most the first attribute with
            // this name from each one.
            List<string> actorsList = ActorSerialisationEngine.getActorsList(clusterName);
            foreach (string a in actorsList)
            {
                ActorDB actorDB = ActorSerialisationEngine.deSerialiseActorDB(clusterName, a);
                // This list is never filled or read.
                List<String> attNames = new List<string>();

                foreach (Attribute att in actorDB.actor.attributes)
                {

                    if (att.name.Equals(attributeName))
                    {
                        // The record is deleted and rewritten only for actors that hold the
                        // attribute. Others are left untouched.
                        ActorSerialisationEngine.deleteActorDB(a, clusterName);
                        // The removal is followed at once by break, because continuing the foreach
                        // over a changed list would throw.
                        actorDB.actor.attributes.Remove(att);
                        ActorSerialisationEngine.serialise(a, clusterName, actorDB);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// This method deletes all actors of a domain cluster from the database
        /// </summary>
        /// <param name="clusterName: the domain cluster name."></param>
        public static void deleteActorAttribute(string clusterName)
        {
            // Despite the name, this overload deletes every actor record of the cluster, not only
            // attributes.
            List<string> actorsList = ActorSerialisationEngine.getActorsList(clusterName);
            foreach (string a in actorsList)
            {
                ActorSerialisationEngine.deleteActorDB(a, clusterName);

            }
        }

        /// <summary>
        /// This method deletes an attribute of the given actor from the database
        /// </summary>
        /// <param name="attributeName: the attribute name to delete."></param>
        public static void deleteActorAttribute(string actorName, string attributeName, string clusterName)
        {

            // A missing actor throws here. Compare the null-checked deleteActor overload with
            // three arguments.
            ActorDB actorDB = ActorSerialisationEngine.deSerialiseActorDB(clusterName, actorName);
            List<String> attNames = new List<string>();

            foreach (Attribute att in actorDB.actor.attributes)
            {

                if (att.name.Equals(attributeName))
                {
                    ActorSerialisationEngine.deleteActorDB(actorName, clusterName);
                    actorDB.actor.attributes.Remove(att);
                    ActorSerialisationEngine.serialise(actorName, clusterName, actorDB);
                    break;
                }
            }
      
        }

        /// <summary>
        /// This method deletes all attribute aggregation statements of a domain cluster from the database
        /// </summary>
        /// <param name="clusterName: the domain cluster name."></param>
        public static void deleteAggregationStatementWithAttribute(string clusterName)
        {
            // This deletes every aggregation statement of the cluster, whatever attributes it
            // mentions.
            List<string> aggStatementsList = AttributeAggregationStatementSerialisationEngine.getAggregationStatementsList(clusterName);
            foreach (String as_s in aggStatementsList)
            {
                AttributeAggregationStatementSerialisationEngine.deleteAttributeAggregationDB(as_s, clusterName);
            }

        }

        /// <summary>
        /// This method deletes an attribute aggregation statement from the database
        /// </summary>
        /// <param name="attributeName: the attribute name to delete."></param>
        public static void deleteAggregationStatementWithAttribute(string attributeName, string clusterName)
        {
            // Deletion is by whole word, as the statement analysers split statements at spaces.
            // Any statement that names the attribute goes, and one mentioning only "page" stays
            // when "age" is deleted.
            List<string> aggStatementsList = AttributeAggregationStatementSerialisationEngine.getAggregationStatementsList(clusterName);
            foreach (String as_s in aggStatementsList)
            {
                AttributeAggregationStatementDB attAggDB = AttributeAggregationStatementSerialisationEngine.deSerialiseAttAggStatementDB(clusterName, as_s);
                if (attAggDB.aggregationStatement.Split().Contains(attributeName))
                {
                    AttributeAggregationStatementSerialisationEngine.deleteAttributeAggregationDB(as_s, clusterName);
                }

            }
        }

        /// <summary>
        /// This method deletes the policy statements containing an attribute from the database
        /// </summary>
        /// <param name="attributeName: the attribute name to delete."></param>
        public static void deletePolicyStatementWithAttribute(string attributeName, string clusterName)
        {
            List<string> policyStatementsList = PolicyStatementSerialisationEngine.getPolicyStatementsList(clusterName);
            foreach (String p_s in policyStatementsList)
            {
                PolicyStatementDB policyStatementDB = PolicyStatementSerialisationEngine.deSerialisePolicyStatementDB(clusterName, p_s);
                // The same whole-word rule applies here. Every policy naming the attribute is
                // removed, not only the first.
                if (policyStatementDB.policyStatement.Split().Contains(attributeName))
                {
                    PolicyStatementSerialisationEngine.deletePolicyStatementDB(p_s, clusterName);
                }

            }
        }

        /// <summary>
        /// This method deletes all policy statements of a domain cluster from the database
        /// </summary>
        /// <param name="clusterName: the domain cluster name."></param>
        public static void deletePolicyStatementWithAttribute(string clusterName)
        {
            // This deletes every policy statement of the cluster.
            List<string> policyStatementsList = PolicyStatementSerialisationEngine.getPolicyStatementsList(clusterName);
            foreach (String p_s in policyStatementsList)
            {
                PolicyStatementSerialisationEngine.deletePolicyStatementDB(p_s, clusterName);
            }
        }


        /// <summary>
        /// This method deletes an attribute domain constraint from the database
        /// </summary>
        /// <param name="attributeName: the attribute name with the constraint."></param>
        /// <param name="attributeDomainConstraint: the domain constraint to delete."></param>
        public static void deleteConstraintAttribute(string attributeName, string attributeDomainConstraint, string clusterName)
        {
            // The attribute must be stored. It is deserialised before being deleted, so the copy
            // being edited survives the delete.
            AttributeDB attributeDB = AttributeSerialisationEngine.deSerialiseAttributeDB(clusterName, attributeName);
       
            // The record is gone from here until the serialise below, including when the
            // constraint is not found.
            AttributeSerialisationEngine.deleteAttributeDB(attributeName,clusterName);
            foreach (string d in attributeDB.attribute.domain)
            {
                // Only the first equal domain value is removed. The break keeps the foreach from
                // touching the changed list.
                if (d.Equals(attributeDomainConstraint))
                {
                    attributeDB.attribute.domain.Remove(d);
                    break;
                }
            }

            AttributeSerialisationEngine.serialise(attributeName,clusterName,attributeDB);
        }

        /// <summary>
        /// This method deletes an attribute, any aggregation or policy statement containing the attribute and the actor attribute association
        /// </summary>
        /// <param name="attribute: the attribute to delete."></param>
        public static void deleteAttribute(Attribute attribute, string clusterName)
        {
            // References are removed first, from actors, then aggregation statements, then
            // policies, and the attribute record last. All three cascades match by name, and the
            // last two match whole words of the statement.
            deleteActorAttribute(attribute.name, clusterName);
            deleteAggregationStatementWithAttribute(attribute.name, clusterName);
            deletePolicyStatementWithAttribute(attribute.name, clusterName);
            AttributeSerialisationEngine.deleteAttributeDB(attribute.name, clusterName);
        }

        /// <summary>
        /// This method deletes all attributes, actors, aggregation and policy statements of a domain cluster
        /// </summary>
        /// <param name="clusterName: the domain cluster name."></param>
        public static void deleteAttribute(string clusterName)
        {
            // This is the whole-cluster wipe. Actors, aggregation statements and policies are
            // removed first, then every attribute record.
            deleteActorAttribute(clusterName);
            deleteAggregationStatementWithAttribute(clusterName);
            deletePolicyStatementWithAttribute(clusterName);
            List<string> attList = AttributeSerialisationEngine.getAttributesList(clusterName);

            foreach (string a in attList)
            {
                AttributeSerialisationEngine.deleteAttributeDB(a, clusterName);
            }
        }

        #region State and Event Database Operations---------------------------------------
        /// <summary>
        /// This method finds an event instance given its name.
        /// </summary>
        /// <param name="eventName       : the event name.</param>
        /// <param name="machineName : the event associated state machine. </param>
        public static behaviour.model.Event findEvent(string eventName, string machineName, string clusterName)
        {
            // A missing machine throws, and a missing event returns null.
            StateMachineDB stateMachineDB = StateMachineSerialisationEngine.deSerialiseStateMachineDB(clusterName, machineName);
            behaviour.model.Event e = null;
            foreach (behaviour.model.Event ev in stateMachineDB.stateMachine.events)
            {
                if (ev.name.Equals(eventName))
                {
                    e = ev;
                    break;
                }
            }

            return e;

        }

        /// <summary>
        /// This method finds an machine instance given its name and associated cluster.
        /// </summary>
        /// <param name="machineName : the machine name.</param>
        /// <param name="clusterName : the domain cluster name.</param>
        public static StateMachineDB findStateMachine(string machineName, string clusterName)
        {
            // The stored wrapper is returned as is, and may be null.
            StateMachineDB stateMachineDB = StateMachineSerialisationEngine.deSerialiseStateMachineDB(clusterName, machineName);

            return stateMachineDB;

        }

        /// <summary>
        /// This method finds an domain cluster, given its name.
        /// </summary>
        /// <param name="clusterName : the domain cluster name.</param>
        public static DomainClusterDB findCluster(string clusterName)
        {
            // Deserialisation is only attempted when the name is listed, so an unknown cluster
            // gives null without calling the engine.
            List<string> domainClustersList = DomainClusterSerialisationEngine.getDomainClusterList();
            DomainClusterDB domainClusterDB = null;
            foreach (string dc in domainClustersList)
            {
                if (dc.Equals(clusterName))
                {
                    domainClusterDB = DomainClusterSerialisationEngine.deSerialiseDomainClusterDB(clusterName);
                    break;
                }
            }

            return domainClusterDB;

        }

        /// <summary>
        /// This method finds a group function given its name.
        /// </summary>
        /// <param name="groupFunctionName      : the group function name.</param>
        /// <param name="clusterName            : the domain cluster name.</param>
        public static GroupFunctionDB findGroupFunction(string groupFunctionName, string clusterName)
        {
            // Any result, including null, comes straight from the engine.
            GroupFunctionDB groupFunctionDB = GroupFunctionSerialisationEngine.deSerialiseGroupFunctionDB(clusterName, groupFunctionName);

            return groupFunctionDB;

        }

        /// <summary>
        /// This method finds a policy function given its name.
        /// </summary>
        /// <param name="policyFunctionName      : the group function name.</param>
        /// <param name="clusterName            : the domain cluster name.</param>
        public static PolicyFunctionDB findPolicyFunction(string policyFunctionName, string clusterName)
        {
            PolicyFunctionDB policyFunctionDB = PolicyFunctionSerialisationEngine.deSerialisePolicyFunctionDB(clusterName, policyFunctionName);

            return policyFunctionDB;

        }
      

        /// <summary>
        /// This method finds an action mitigation reference instance.
        /// </summary>
        /// <param name="s_db       : the state action mitigation refererence database instance.</param>
        public  static StateActionMitigationReferencesDB findStateActionMitigationReferenceAction(StateActionMitigationReferencesDB s_db)
        {
            // This always returns null.
            return null;
        }

        /// <summary>
        /// This method finds a state mitigation reference instance.
        /// </summary>
        /// <param name="s_db       : the state mitigation refererence database instance.</param>
        public static StateActionMitigationReferencesDB findStateActionMitigationReferenceState(StateActionMitigationReferencesDB s_db)
        {
            // This always returns null.
            return null;
        }

        /// <summary>
        /// This method finds a state mitigation reference instance.
        /// </summary>
        /// <param name="s_db       : the state mitigation refererence database instance.</param>
        public static StateActionMitigationReferencesDB findStateActionMitigationReferenceTransition(StateActionMitigationReferencesDB s_db)
        {
            // This always returns null.
            return null;
        }
        /// <summary>
        /// This method finds an state mitigation reference instance.
        /// </summary>
        /// <param name="s_db       : the state mitigation refererence instance.</param>
        public static StateMitigationReferenceDB findStateMitigationReferenceAction(StateMitigationReferenceDB s_db)
        {
            // This always returns null.
            return null;
        }

        /// <summary>
        /// This method finds a state mitigation reference instance.
        /// </summary>
        /// <param name="s_db       : the state mitigation refererence database instance.</param>
        public static StateMitigationReferenceDB findStateMitigationReferenceState(StateMitigationReferenceDB s_db)
        {
            // This always returns null.
            return null;
        }

        /// <summary>
        /// This method finds a state mitigation reference instance.
        /// </summary>
        /// <param name="s_db       : the state mitigation refererence database instance.</param>
        public static StateMitigationReferenceDB findStateMitigationReferenceTransition(StateMitigationReferenceDB s_db)
        {
            // This always returns null.
            return null;
        }

        /// <summary>
        /// This method finds an state mitigation reference ins.
        /// </summary>
        /// <param name="s_db       : the state mitigation refererence instance.</param>
        public static TransitionMitigationReferenceDB findTransitionMitigationReferenceAction(TransitionMitigationReferenceDB s_db)
        {
            // This always returns null.
            return null;
        }

        /// <summary>
        /// This method finds a state mitigation reference ins.
        /// </summary>
        /// <param name="s_db       : the state mitigation refererence database instance.</param>
        public static TransitionMitigationReferenceDB findTransitionMitigationReferenceState(TransitionMitigationReferenceDB s_db)
        {
            // This always returns null.
            return null;
        }

        /// <summary>
        /// This method finds a state mitigation reference ins.
        /// </summary>
        /// <param name="s_db       : TransitionMitigationReferenceDB ins.</param>
        public static TransitionMitigationReferenceDB findTransitionMitigationReferenceTransition(TransitionMitigationReferenceDB s_db)
        {
            // This always returns null.
            return null;
        }
        #endregion

        #region Update Operation on Event and State Machine Properties
        /// <summary>
        /// This method adds an event details into the database.
        /// </summary>
        /// <param name="event_      : the behaviour.model.Event ins.</param>
        /// <param name="clusterName : the cluster name. </param>
        public static void addEventDB(behaviour.model.Event event_, string clusterName)
        {
            // Each edit to a machine follows the same three steps: deserialise the whole machine,
            // delete its record, then serialise the edited copy under the same name. The read must
            // come first, because after the delete there is nothing to load.
            StateMachineDB stateMachine = StateMachineSerialisationEngine.deSerialiseStateMachineDB(clusterName, event_.machineName);
            // The machine must exist. stateMachine is dereferenced on the next line with no null
            // check.
            StateMachineSerialisationEngine.deleteStateMachineDB(event_.machineName, clusterName);
            stateMachine.stateMachine.addEvent(event_);
            StateMachineSerialisationEngine.serialise(event_.machineName, clusterName, stateMachine);
        }

        /// <summary>
        /// This method adds an machine details into the database.
        /// </summary>
        /// <param name="stateMachine : the behaviour.model.machine name.</param>
        /// <param name="clusterName  : the cluster name. </param>
        public static void addStateMachineDB(behaviour.model.StateMachine stateMachine, string clusterName)
        {
            // This is an upsert keyed by machine name. An existing machine is replaced as a whole,
            // and a new one is written once below.
            List<string> stateMachinesList = StateMachineSerialisationEngine.getStateMachineList(clusterName);

            bool found = false;
            foreach (string sm in stateMachinesList)
            {
                if (sm.Equals(stateMachine.machineName))
                {
                    found = true;
                    // This replaces the machine as a whole. States, events, transitions and
                    // actions stored before are replaced by those on the passed-in object.
                    StateMachineSerialisationEngine.deleteStateMachineDB(stateMachine.machineName, clusterName);
                    StateMachineDB stateMachineDB = new StateMachineDB(stateMachine);
                    StateMachineSerialisationEngine.serialise(stateMachine.machineName, clusterName, stateMachineDB);
                    break;
                }
            }

            if (!found)
            {
                StateMachineDB stateMachineDB = new StateMachineDB(stateMachine);
                StateMachineSerialisationEngine.serialise(stateMachine.machineName, clusterName, stateMachineDB);
            }

        }

        /// <summary>
        /// This method clones an state machine.
        /// </summary>
        /// <param name="originalmachineName  : the machine name to clone.</param>
        /// <param name="cloneMachineName     : the clone machine name.</param>
        /// <param name="clusterName          : the domain cluster name. </param>
        public static void cloneStateMachineDB(string originalmachineName, string cloneMachineName, string clusterName)
        {
            // Cloning onto an existing name is a silent no-op, so an existing clone is never
            // overwritten.
            List<string> stateMachinesList = StateMachineSerialisationEngine.getStateMachineList(clusterName);

            bool found = false;
            foreach (string sm in stateMachinesList)
            {
                if (sm.Equals(cloneMachineName))
                {
                    found = true;
                    return;                    
                }
            }

            if (!found)
            {

                // The source machine must exist, or the next line throws. The deserialised object
                // is renamed in memory and written under the new name, and the source record is
                // not rewritten.
                StateMachineDB stateMachineDB = StateMachineSerialisationEngine.deSerialiseStateMachineDB(clusterName, originalmachineName);

                stateMachineDB.stateMachine.machineName = cloneMachineName;
                stateMachineDB.stateMachine.clusterName = clusterName;
               
                foreach (behaviour.model.Event e in stateMachineDB.stateMachine.events)
                {
                    // Every contained element carries its own machineName. All of them are
                    // retargeted so later lookups through the clone use the clone's key.
                    e.machineName = cloneMachineName;                    
                }
                foreach (behaviour.model.State s in stateMachineDB.stateMachine.states)
                {
                    s.machineName = cloneMachineName;
                    foreach (behaviour.model.Action a in s.actions)
                    {
                        a.machineName = cloneMachineName;
                    }
                    
                    
                }
                foreach (behaviour.model.Transition t in stateMachineDB.stateMachine.transitions)
                {
                    t.machineName = cloneMachineName;                    
                }

                // The start and end states are held in their own fields, apart from the states
                // list, so they are renamed separately. A null start or end state is left as it
                // is.
                if (stateMachineDB.stateMachine.startState != null)
                    stateMachineDB.stateMachine.startState.machineName = cloneMachineName;

                if (stateMachineDB.stateMachine.endState != null)
                    stateMachineDB.stateMachine.endState.machineName = cloneMachineName;

                StateMachineSerialisationEngine.serialise(cloneMachineName, clusterName, stateMachineDB);
            }
        }

        /// <summary>
        /// This method adds a new domain cluster instance into the database.
        /// </summary>
        /// <param name="clusterName      : the domain cluster name.</param>
        public static void addClusterDB(string clusterName)
        {
            // Adding an existing cluster is a no-op, so repeated calls are safe to make.
            List<string> domainClusterList = DomainClusterSerialisationEngine.getDomainClusterList();

            bool found = false;
            foreach (string dc in domainClusterList)
            {
                if (dc.Equals(clusterName))
                {
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                // A new cluster record holds only its name. Its contents are stored under the same
                // cluster name by the other engines.
                DomainClusterDB domainClusterDB = new DomainClusterDB(clusterName);
                DomainClusterSerialisationEngine.serialise(domainClusterDB, clusterName);
            }
        }



        /// <summary>
        /// This method adds a new group function instance into the database.
        /// </summary>
        /// <param name="groupFunctionName      : the group function name.</param>
        /// <param name="clusterName            : the domain cluster name.</param>
        public static void addGroupFunctionDB(string groupFunctionName, string clusterName)
        {
            // An existing group function name makes this a no-op. The match is exact.
            List<string> groupFunctionList = GroupFunctionSerialisationEngine.getGroupFunctionList(clusterName);

            bool found = false;
            foreach (string gf in groupFunctionList)
            {
                if (gf.Equals(groupFunctionName))
                {
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                GroupFunctionDB groupFunctionDB = new GroupFunctionDB(groupFunctionName);
                GroupFunctionSerialisationEngine.serialise(groupFunctionName, clusterName, groupFunctionDB);
            }
        }


        /// <summary>
        /// This method adds a new policy function instance into the database.
        /// </summary>
        /// <param name="policyFunctionName      : the policy function name.</param>
        /// <param name="clusterName            : the domain cluster name.</param>
        public static void addPolicyFunctionDB(string policyFunctionName, string clusterName)
        {
            // An existing policy function name makes this a no-op. The match is exact.
            List<string> policyFunctionList = PolicyFunctionSerialisationEngine.getPolicyFunctionList(clusterName);

            bool found = false;
            foreach (string pf in policyFunctionList)
            {
                if (pf.Equals(policyFunctionName))
                {
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                PolicyFunctionDB policyFunctionDB = new PolicyFunctionDB(policyFunctionName);
                PolicyFunctionSerialisationEngine.serialise(policyFunctionName, clusterName, policyFunctionDB);
            }
        }


        /// <summary>
        /// This method adds a new start state into the database.
        /// </summary>
        /// <param name="startState      : the state to be designated as a machine start state.</param>
        /// <param name="machineName     : the machine name.</param>
        /// <param name="clusterName     : the domain cluster name.</param>
        public static void addStateMachineStartStateDB(string startState, string machineName, string clusterName)
        {
            // The machine must exist. If no state has this name, the start state stays unchanged
            // but the record is still deleted and rewritten.
            StateMachineDB stateMachineDB = StateMachineSerialisationEngine.deSerialiseStateMachineDB(clusterName, machineName);
            StateMachineSerialisationEngine.deleteStateMachineDB(machineName, clusterName);
            foreach (behaviour.model.State s in stateMachineDB.stateMachine.states)
            {
                if (s.name.Equals(startState))
                {
                    // The start state refers to the entry found in the states list, not to a new
                    // object.
                    stateMachineDB.stateMachine.startState = s;
                    break;
                }
            }
            StateMachineSerialisationEngine.serialise(machineName, clusterName, stateMachineDB);
        }

        /// <summary>
        /// This method adds a new end state into the database.
        /// </summary>
        /// <param name="endState      : the state to be designated as a machine end state.</param>
        /// <param name="machineName     : the machine name.</param>
        /// <param name="clusterName     : the domain cluster name.</param>
        public static void addStateMachineEndStateDB(string endState, string machineName, string clusterName)
        {
            // The machine must exist. If no state has this name, the end state stays unchanged,
            // but the record is still rewritten.
            StateMachineDB stateMachineDB = StateMachineSerialisationEngine.deSerialiseStateMachineDB(clusterName, machineName);

            StateMachineSerialisationEngine.deleteStateMachineDB(machineName, clusterName);
            foreach (behaviour.model.State s in stateMachineDB.stateMachine.states)
            {
                if (s.name.Equals(endState))
                {
                    stateMachineDB.stateMachine.endState = s;
                    break;
                }
            }
            StateMachineSerialisationEngine.serialise(machineName, clusterName, stateMachineDB);
        }

        /// <summary>
        /// This method only updates the start state into the database.
        /// </summary>
        /// <param name="startState      : the state to be designated as a machine start state.</param>
        /// <param name="machineName     : the machine name.</param>
        /// <param name="clusterName     : the domain cluster name.</param>
        private static void updateStateMachineStartStateDB(string startState, string machineName, string clusterName)
        {
            addStateMachineStartStateDB(startState, machineName, clusterName);
        }

        /// <summary>
        /// This method only updates the end state into the database.
        /// </summary>
        /// <param name="endState      : the behaviour.model.State to be designated as a machine end state.</param>
        /// <param name="machineName     : the behaviour.model.machine name.</param>
        /// <param name="clusterName     : the domain cluster name.</param>
        private static void updateStateMachineEndStateDB(string endState, string machineName, string clusterName)
        {
            addStateMachineEndStateDB(endState, machineName, clusterName);
        }

        /// <summary>
        /// This method adds an state details into the database.
        /// </summary>
        /// <param name="state      : the state instance.</param>
        /// <param name="clusterName : the cluster name. </param>
        public static void addStateDB(behaviour.model.State state, string clusterName)
        {
            // The machine named by state.machineName must exist. Whether a repeated state name is
            // added depends on StateMachine.addState.
            StateMachineDB stateMachineDB = StateMachineSerialisationEngine.deSerialiseStateMachineDB(clusterName, state.machineName);
            StateMachineSerialisationEngine.deleteStateMachineDB(state.machineName, clusterName);
            stateMachineDB.stateMachine.addState(state);
            StateMachineSerialisationEngine.serialise(state.machineName, clusterName, stateMachineDB);
        }

        /// <summary>
        /// This method adds an state details into the database.
        /// </summary>
        /// <param name="machineName     : the behaviour.model.machine name.</param>
        /// <param name="stateName       : the state name. </param>
        /// <param name="desc            : an state description. </param>
        /// <param name="clusterName     : the cluster name. </param>
        public static void addStateDB(string machineName, string stateName, string desc, string clusterName)
        {
            // The existence check runs before the delete, so adding a state that already exists
            // leaves the stored machine untouched.
            StateMachineDB stateMachineDB = StateMachineSerialisationEngine.deSerialiseStateMachineDB(clusterName, machineName);
            bool found = false;
            // The name match is exact. Only the name is compared, not the description.
            foreach (behaviour.model.State s in stateMachineDB.stateMachine.states)
            {
                if (s.name.Equals(stateName))
                {
                    found = true;
                    break;
                }
            }

            if (found)
            {
                return;
            }

            // The delete happens only after the duplicate check, so the early return above never
            // loses the record.
            StateMachineSerialisationEngine.deleteStateMachineDB(machineName, clusterName);

            behaviour.model.State ste = new behaviour.model.State();
            ste.machineName = machineName;
            ste.name = stateName;
            ste.description = desc;
            ste.clusterName = clusterName;
            stateMachineDB.stateMachine.addState(ste);
            StateMachineSerialisationEngine.serialise(machineName, clusterName, stateMachineDB);
        }


        /// <summary>
        /// This method adds an state transition details into the database.
        /// </summary>
        /// <param name="transition      : the state transition.</param>
        /// <param name="clusterName     : the cluster name. </param>
        public static void addStateTransitionDB(behaviour.model.Transition transition, string clusterName)
        {
            // The machine named by transition.machineName must exist, or the next line throws.
            StateMachineDB stateMachineDB = StateMachineSerialisationEngine.deSerialiseStateMachineDB(clusterName, transition.machineName);
            StateMachineSerialisationEngine.deleteStateMachineDB(transition.machineName, clusterName);
            stateMachineDB.stateMachine.addStateTransition(transition);
            StateMachineSerialisationEngine.serialise(transition.machineName, clusterName, stateMachineDB);
        }

        /// <summary>
        /// This method deletes an event trigger.
        /// </summary>
        /// <param name="eventName       : the event name.</param>
        /// <param name="triggerName     : the trigger. </param>
        /// <param name="machineName     : the behaviour.model.machine name.</param>
        /// <param name="clusterName     : the cluster name. </param>
        public static void deleteEventTriggerDB(string eventName, string triggerName
                                            , string machineName, string clusterName)
        {
            // This rewrites the machine even when the event or trigger is not found.
            StateMachineDB stateMachineDB = StateMachineSerialisationEngine.deSerialiseStateMachineDB(clusterName, machineName);
            StateMachineSerialisationEngine.deleteStateMachineDB(machineName, clusterName); 
            foreach (behaviour.model.Event e in stateMachineDB.stateMachine.events)
            {
                if (e.name.Equals(eventName))
                {
                    // Only the first matching trigger is removed. The break must follow, since
                    // removing while enumerating would throw.
                    foreach (string tn in e.triggers)
                    {
                        if (tn.Equals(triggerName))
                        {
                            e.removeTrigger(triggerName);
                            break;
                        }
                    }
                    break;
                }
            }
            StateMachineSerialisationEngine.serialise(machineName, clusterName, stateMachineDB);
        }

        /// <summary>
        /// This method deletes an event.
        /// </summary>
        /// <param name="machineName     : the behaviour.model.machine name.</param>
        /// <param name="eventName       : the event name. </param>
        public static void deleteEventDB(string machineName, string eventName, string clusterName)
        {
            // The machine must exist. What happens when no event has the name depends on
            // StateMachine.removeEvent.
            StateMachineDB stateMachineDB = StateMachineSerialisationEngine.deSerialiseStateMachineDB(clusterName, machineName);
            StateMachineSerialisationEngine.deleteStateMachineDB(machineName, clusterName);
            stateMachineDB.stateMachine.removeEvent(eventName);
            StateMachineSerialisationEngine.serialise(machineName, clusterName, stateMachineDB);
        }


        /// <summary>
        /// This method deletes a state transition.
        /// </summary>
        /// <param name="transition     : the behaviour.model.Transition trans.</param>
        public static void deleteStateTransitionDBTransStateEvent(behaviour.model.Transition transition, string clusterName)
        {
            // The transition is removed by name, so the other fields of the argument are ignored.
            StateMachineDB stateMachineDB = StateMachineSerialisationEngine.deSerialiseStateMachineDB(clusterName, transition.machineName);
            StateMachineSerialisationEngine.deleteStateMachineDB(transition.machineName, clusterName);
            stateMachineDB.stateMachine.removeStateTransition(transition.transitionName);
            StateMachineSerialisationEngine.serialise(transition.machineName, clusterName, stateMachineDB);
        }

        /// <summary>
        /// This method deletes an state machine from the database
        /// </summary>
        /// <param name="stateMachine: the state machine to delete."></param>
        public static void deleteStateMachineDB(string stateMachine, string clusterName)
        {
            StateMachineSerialisationEngine.deleteStateMachineDB(stateMachine, clusterName);
        }

        /// <summary>
        /// This method deletes all state machines of a domain cluster from the database
        /// </summary>
        /// <param name="clusterName: the domain cluster name."></param>
        private static void deleteStateMachineDB(string clusterName)
        {
            // This deletes every machine of the cluster.
            List<string> stateMachinesList = StateMachineSerialisationEngine.getStateMachineList(clusterName);
            foreach (String sm in stateMachinesList)
            {

                StateMachineSerialisationEngine.deleteStateMachineDB(sm, clusterName);
            }

        }

        /// <summary>
        /// This method return the start state for a state machine
        /// </summary>
        /// <param name="machineName"></param>
        /// <param name="clusterName"></param>
        /// <returns>the start state</returns>
        public static string getStartState(string machineName, string clusterName)
        {
            StateMachineDB stateMachineDB = StateMachineSerialisationEngine.deSerialiseStateMachineDB(clusterName, machineName);
            // This tolerates both a missing machine and a machine without a start state, and
            // returns null for either.
            if (stateMachineDB != null && stateMachineDB.stateMachine.startState != null)
            {
                return stateMachineDB.stateMachine.startState.name;
            }
            else return null;
        }

        /// <summary>
        /// This method return the end state for a state machine
        /// </summary>
        /// <param name="machineName"></param>
        /// <param name="clusterName"></param>
        /// <returns>the end state</returns>
        public static string getEndState(string machineName, string clusterName)
        {
            StateMachineDB stateMachineDB = StateMachineSerialisationEngine.deSerialiseStateMachineDB(clusterName, machineName);
            // This tolerates both a missing machine and a machine without an end state, and
            // returns null for either.
            if (stateMachineDB != null && stateMachineDB.stateMachine.endState != null)
            {
                return stateMachineDB.stateMachine.endState.name;
            }
            else return null;
        }
        /// <summary>
        /// This method deletes an domain cluster from the database
        /// </summary>
        /// <param name="clusterName: the cluster name to delete."></param>
        public static void deleteClusterDB(string clusterName)
        {
            // Groups go first, then attributes, which also removes actors, aggregation and policy
            // statements. Machines follow, and the cluster record itself is removed last.
            deleteGroupDBCluster(clusterName);
            deleteAttribute(clusterName);
            deleteStateMachineDB(clusterName);
            
            DomainClusterSerialisationEngine.deleteDomainClusterDB(clusterName);

        }

        /// <summary>
        /// This method deletes an group function from the database
        /// </summary>
        /// <param name="groupFunction: the group function name to delete."></param>
        /// <param name="clusterName: the name of the domain cluster."></param>
        public static void deleteGroupFunctionDB(string groupFunctionName, string clusterName)
        {
            GroupFunctionSerialisationEngine.deleteGroupFunctionDB(groupFunctionName, clusterName);

        }

        /// <summary>
        /// This method deletes a policy function from the database
        /// </summary>
        /// <param name="policyFunction: the policy function name to delete."></param>
        /// <param name="clusterName: the name of the domain cluster."></param>
        public static void deletePolicyFunctionDB(string policyFunctionName, string clusterName)
        {
            PolicyFunctionSerialisationEngine.deletePolicyFunctionDB(policyFunctionName, clusterName);

        }

        /// <summary>
        /// This method deletes an event from its state machine in the database
        /// </summary>
        /// <param name="eventName       : the event name.</param>
        /// <param name="machineName : the event associated state machine. </param>
        public static void deleteEventOperationalAttributeDB(string eventName, string machineName, string clusterName)
        {
            // This does the same as deleteEventDB, with the machine and event arguments in the
            // other order.
            StateMachineDB stateMachineDB = StateMachineSerialisationEngine.deSerialiseStateMachineDB(clusterName, machineName);
            StateMachineSerialisationEngine.deleteStateMachineDB(machineName, clusterName);
            stateMachineDB.stateMachine.removeEvent(eventName);
            StateMachineSerialisationEngine.serialise(machineName, clusterName, stateMachineDB);


        }

        /// <summary>
        /// This method deletes an state from the database
        /// </summary>
        /// <param name="machineName      : the state's associated machine.</param>
        /// <param name="stateName        : the state name. </param>
        public static void deleteStateDB(string machineName, string stateName, string clusterName)
        {
            // The state is removed by name. Whether transitions or the start and end states that
            // refer to it are also removed depends on StateMachine.removeState.
            StateMachineDB stateMachineDB = StateMachineSerialisationEngine.deSerialiseStateMachineDB(clusterName, machineName);
            StateMachineSerialisationEngine.deleteStateMachineDB(machineName, clusterName);
            stateMachineDB.stateMachine.removeState(stateName);
            StateMachineSerialisationEngine.serialise(machineName, clusterName, stateMachineDB);
        }

        /// <summary>
        /// This method deletes an state action from the database
        /// </summary>
        /// <param name="machineName      : the state's associated machine.</param>
        /// <param name="stateName        : the state name. </param>
        /// <param name="actionName       : the state action name. </param>
        public static void deleteStateActionDB(string machineName, string stateName, string actionName,string clusterName)
        {
            StateMachineDB stateMachineDB = StateMachineSerialisationEngine.deSerialiseStateMachineDB(clusterName, machineName);
            StateMachineSerialisationEngine.deleteStateMachineDB(machineName, clusterName);
            // This rewrites the machine even when the state or action is not found. Only the first
            // state with the name is searched.
            foreach (behaviour.model.State s in stateMachineDB.stateMachine.states)
            {
                if (s.name.Equals(stateName))
                {
                    foreach (behaviour.model.Action a in s.actions)
                    {
                        if (a.name.Equals(actionName))
                        {
                            s.removeAction(actionName);
                            break;
                        }
                    }
                    break;
                }
            }
            StateMachineSerialisationEngine.serialise(machineName, clusterName, stateMachineDB);
        }

        /// <summary>
        /// This method deletes an state action operational attribute from the database
        /// </summary>
        /// <param name="machineName               : the state's associated machine.</param>
        /// <param name="stateName                 : the state name. </param>
        /// <param name="actionName                : the state action name. </param>
        /// <param name="operationalAttribute : the state action associated's operational attribute name. </param>
        public static void deleteStateActionOperationalAttributeDB(string machineName, string stateName, string actionName
                                                                     , string operationalAttribute, string clusterName)
        {
            // This rewrites the machine even when the state, action or attribute is not found.
            StateMachineDB stateMachineDB = StateMachineSerialisationEngine.deSerialiseStateMachineDB(clusterName, machineName);
            StateMachineSerialisationEngine.deleteStateMachineDB(machineName, clusterName);
            foreach (behaviour.model.State s in stateMachineDB.stateMachine.states)
            {
                if (s.name.Equals(stateName))
                {
                    foreach (behaviour.model.Action a in s.actions)
                    {
                        if (a.name.Equals(actionName))
                        {
                            a.removeOperationalAttribute(operationalAttribute);
                            break;
                        }
                    }
                    break;
                }
            }
            StateMachineSerialisationEngine.serialise(machineName, clusterName, stateMachineDB);
        }

        /// <summary>
        /// This method deletes an event operational attribute from the database
        /// </summary>
        /// <param name="operationalAttribute : the event's operational attribute name. </param>
        /// <param name="eventName                 : the event name. </param>
        /// <param name="machineName               : the event's associated machine.</param>
        public static void deleteEventOperationalAttributeDB(string operationalAttribute,string eventName, string machineName, string clusterName)
        {
            // Only the first equal attribute is removed. The inner break keeps the foreach clear
            // of the changed list.
            StateMachineDB stateMachineDB = StateMachineSerialisationEngine.deSerialiseStateMachineDB(clusterName, machineName);
            StateMachineSerialisationEngine.deleteStateMachineDB(machineName, clusterName);
            foreach (behaviour.model.Event e in stateMachineDB.stateMachine.events)
            {
                if (e.name.Equals(eventName))
                {
                    foreach (string oa in e.operationalAttributes_)
                    {
                        if (oa.Equals(operationalAttribute))
                        {
                            e.removeOperationalAttribute(operationalAttribute);
                            break;
                        }
                    }
                    break;
                }
            }

            StateMachineSerialisationEngine.serialise(machineName, clusterName, stateMachineDB);
        }


        /// <summary>
        /// This method adds an event trigger to its containing machine.
        /// </summary>
        /// <param name="event_             : the event ins.</param>
        /// <param name="triggerName         : the trigger. </param>
        /// <param name="clusterName         : the cluster name. </param>
        private static void addEventTriggerDB(behaviour.model.Event event_, string triggerName, string clusterName)
        {
            // The trigger goes to the first event whose name matches event_.name. The passed-in
            // object itself is not changed.
            StateMachineDB stateMachineDB = StateMachineSerialisationEngine.deSerialiseStateMachineDB(clusterName, event_.machineName);
            StateMachineSerialisationEngine.deleteStateMachineDB(event_.machineName, clusterName);
            foreach (behaviour.model.Event e in stateMachineDB.stateMachine.events)
            {
                if (e.name.Equals(event_.name))
                {
                    e.addTrigger(triggerName);
                    break;
                }
            }
            StateMachineSerialisationEngine.serialise(event_.machineName, clusterName, stateMachineDB);
        }

        /// <summary>
        /// This method adds an state action into the database.
        /// </summary>
        /// <param name="action      : the state action ins.</param>
        /// <param name="clusterName : the cluster name. </param>
        public static void addStateActionDB(behaviour.model.Action action, string clusterName)
        {
            // The action is attached to the first state named action.stateName. If none matches,
            // the action is dropped but the machine is still rewritten.
            StateMachineDB stateMachineDB = StateMachineSerialisationEngine.deSerialiseStateMachineDB(clusterName, action.machineName);
            StateMachineSerialisationEngine.deleteStateMachineDB(action.machineName, clusterName);
            foreach (behaviour.model.State s in stateMachineDB.stateMachine.states)
            {
                if (s.name.Equals(action.stateName))
                {
                    s.addAction(action);
                    break;
                }
            }
            StateMachineSerialisationEngine.serialise(action.machineName, clusterName, stateMachineDB);
        }

        /// <summary>
        /// This method adds an state action into the database.
        /// </summary>
        /// <param name="machineName   : the behaviour.model.machine name.</param>
        /// <param name="stateName     : the state name. </param>
        /// <param name="actionName    : the action name. </param>
        /// <param name="desc     : an action description. </param>
        /// <param name="clusterName   : the cluster name. </param>
        private static void addStateActionDB(string machineName, string stateName, string actionName, string desc, string clusterName)
        {
            // This builds a new Action whose machine, state and cluster fields match the target,
            // so later lookups by these keys find it.
            StateMachineDB stateMachineDB = StateMachineSerialisationEngine.deSerialiseStateMachineDB(clusterName, machineName);
            StateMachineSerialisationEngine.deleteStateMachineDB(machineName, clusterName);
            behaviour.model.Action action;
            foreach (behaviour.model.State s in stateMachineDB.stateMachine.states)
            {
                if (s.name.Equals(stateName))
                {
                    action = new behaviour.model.Action();
                    action.machineName = machineName;
                    action.stateName = stateName;
                    action.name = actionName;
                    action.description = desc;
                    action.clusterName = clusterName;
                    s.addAction(action);
                    break;
                }
            }
            StateMachineSerialisationEngine.serialise(machineName, clusterName, stateMachineDB);
        }


        /// <summary>
        /// This method adds an state actions operational attributes into the database.
        /// </summary>
        /// <param name="action_     : the state action ins.</param>
        /// <param name="attributeName      : the state action operationale attribute. </param>
        /// <param name="clusterName : the cluster name. </param>
        public static void addStateActionOperationalAttributeDB(behaviour.model.Action action_, string attributeName, string clusterName)
        {
            // The attribute is added to the stored action matched by state name and action name.
            // The action_ argument is only used for those keys.
            StateMachineDB stateMachineDB = StateMachineSerialisationEngine.deSerialiseStateMachineDB(clusterName, action_.machineName);
            StateMachineSerialisationEngine.deleteStateMachineDB(action_.machineName, clusterName);
            foreach (behaviour.model.State s in stateMachineDB.stateMachine.states)
            {
                if (s.name.Equals(action_.stateName))
                {
                    foreach (behaviour.model.Action a in s.actions)
                    {
                        if (a.name.Equals(action_.name))
                        {
                            a.addOperationalAttribute(attributeName);
                            break;
                        }
                    }
                    break;
                }
            }
            StateMachineSerialisationEngine.serialise(action_.machineName, clusterName, stateMachineDB);
        }    


        /// <summary>
        /// This method adds an events operational attributes into the database.
        /// </summary>
        /// <param name="event_     : the event ins.</param>
        /// <param name="attributeName            : the event operational attribute. </param>
        /// <param name="clusterName : the cluster name. </param>
        public static void addEventOperationalAttributeDB(behaviour.model.Event event_, string attributeName, string clusterName)
        {
            // Unlike the other event edits, a missing machine is tolerated here, and nothing is
            // written.
            StateMachineDB stateMachineDB = StateMachineSerialisationEngine.deSerialiseStateMachineDB(clusterName, event_.machineName);
            if (stateMachineDB != null)
            {
                StateMachineSerialisationEngine.deleteStateMachineDB(event_.machineName, clusterName);

                foreach (behaviour.model.Event e in stateMachineDB.stateMachine.events)
                {
                    if (e.name.Equals(event_.name))
                    {
                        e.addOperationalAttribute(attributeName);
                        break;
                    }
                }

                StateMachineSerialisationEngine.serialise(event_.machineName, clusterName, stateMachineDB);
            }
        }    

        /// <summary>
        /// This method updates an event into the database.
        /// </summary>
        /// <param name="event_      : the event.</param>
        /// <param name="clusterName       : the cluster name. </param>
        public static void updateEventDB(behaviour.model.Event event_, string clusterName)
        {
            // An update replaces the stored event with this object, by removing by name and then
            // adding. It is a no-op for a missing machine.
            StateMachineDB stateMachineDB = StateMachineSerialisationEngine.deSerialiseStateMachineDB(clusterName, event_.machineName);
            if (stateMachineDB != null)
            {
                StateMachineSerialisationEngine.deleteStateMachineDB(event_.machineName, clusterName);
                stateMachineDB.stateMachine.removeEvent(event_.name);
                stateMachineDB.stateMachine.addEvent(event_);
                StateMachineSerialisationEngine.serialise(event_.machineName, clusterName, stateMachineDB);
            }

        }

        /// <summary>
        /// This method updates a state transtition into the database.
        /// </summary>
        /// <param name="transition      : the state transition.</param>
        /// <param name="clusterName       : the cluster name. </param>
        public static void updateStateTransitionDB(behaviour.model.Transition transition, string clusterName)
        {
            // The stored transition is replaced, matched by transitionName. It is a no-op for a
            // missing machine.
            StateMachineDB stateMachineDB = StateMachineSerialisationEngine.deSerialiseStateMachineDB(clusterName, transition.machineName);
            if (stateMachineDB != null)
            {
                StateMachineSerialisationEngine.deleteStateMachineDB(transition.machineName, clusterName);
                stateMachineDB.stateMachine.removeStateTransition(transition.transitionName);
                stateMachineDB.stateMachine.addStateTransition(transition);
                StateMachineSerialisationEngine.serialise(transition.machineName, clusterName, stateMachineDB);
            }
        }

        /// <summary>
        /// This method updates a state transtition misuse point into the database.
        /// </summary>
        /// <param name="transition      : the state transition.</param>
        /// <param name="clusterName       : the cluster name. </param>
        public static void updateStateTransitionMisusePoint(behaviour.model.Transition transition, string clusterName, string isMisusePoint)
        {
            // The flag is set on the stored transition before the record is deleted, so a missing
            // transition throws with the record intact. "true" marks the point, "" clears it.
            StateMachineDB stateMachineDB = StateMachineSerialisationEngine.deSerialiseStateMachineDB(clusterName, transition.machineName);
            if (stateMachineDB != null)
            {
                stateMachineDB.stateMachine.getStateTransition(transition.transitionName, transition.startState, transition.endState, transition.associatedEevent).isMisusePoint = isMisusePoint.Equals("true");
                StateMachineSerialisationEngine.deleteStateMachineDB(transition.machineName, clusterName);
                StateMachineSerialisationEngine.serialise(transition.machineName, clusterName, stateMachineDB);
            }
        }

        /// <summary>
        /// This method updates a state transtition mitigation point into the database.
        /// </summary>
        /// <param name="transition      : the state transition.</param>
        /// <param name="clusterName       : the cluster name. </param>
        public static void updateStateTransitionMitigationPoint(behaviour.model.Transition transition, string clusterName, string isMitigationPoint)
        {
        }

        /// <summary>
        /// This method updates an event mitigation point into the database.
        /// </summary>
        /// <param name="event_    : the event.</param>
        /// <param name="clusterName       : the cluster name. </param>
        public static void updateEventMitigationPoint(behaviour.model.Event event_, string clusterName, string isMitigationPoint)
        {
        }

        /// <summary>
        /// This method updates an event misuse point into the database.
        /// </summary>
        /// <param name="event_    : the event.</param>
        /// <param name="clusterName       : the cluster name. </param>
        public static void updateEventMisusePoint(behaviour.model.Event event_, string clusterName, string isMisusePoint)
        {
        }


        /// <summary>
        /// This method updates a state into the database.
        /// </summary>
        /// <param name="state_      : the state.</param>
        /// <param name="clusterName       : the cluster name. </param>
        public static void updateStateDB(behaviour.model.State state_, string clusterName)
        {
            // The stored state is replaced, matched by name. It is a no-op for a missing machine.
            StateMachineDB stateMachineDB = StateMachineSerialisationEngine.deSerialiseStateMachineDB(clusterName, state_.machineName);
            if (stateMachineDB != null)
            {
                StateMachineSerialisationEngine.deleteStateMachineDB(state_.machineName, clusterName);
                stateMachineDB.stateMachine.removeState(state_.name);
                stateMachineDB.stateMachine.addState(state_);
                StateMachineSerialisationEngine.serialise(state_.machineName, clusterName, stateMachineDB);
            }
        }

        /// <summary>
        /// This method updates a state mitigation reference into the database, called if the state changes.
        /// </summary>
        /// <param name="oldStateName  : the old state name.</param>
        /// <param name="newStateName: the new state name."></param>
        /// <param name="machineName  : the state machine name.</param>
        /// <param name="clusterName: the cluster name."></param>
        public static void updateStateMitigationReferencesDBState(string oldStateName, string newStateName, string machineName, string clusterName)
        {
        }

        /// <summary>
        /// This method updates a state action mitigation reference into the database, called if the state changes.
        /// </summary>
        /// <param name="oldStateName  : the old state name.</param>
        /// <param name="newStateName: the new state name."></param>
        /// <param name="machineName  : the state machine name.</param>
        /// <param name="clusterName: the cluster name."></param>
        public static void updateStateActionMitigationReferencesDBState(string oldStateName, string newStateName, string machineName, string clusterName)
        {
        }


        /// <summary>
        /// This method updates a state action operational attributes into the database, called if the state changes.
        /// </summary>
        /// <param name="oldStateName  : the old state name.</param>
        /// <param name="newStateName: the new state name."></param>
        /// <param name="machineName  : the state machine name.</param>
        /// <param name="clusterName: the cluster name."></param>
        public static void updateStateActionOperationalAttributesDBState(string oldStateName, string newStateName, string machineName, string clusterName)
        {
        }


        /// <summary>
        /// This method updates a state action into the database, called if the state changes.
        /// </summary>
        /// <param name="oldStateName  : the old state name.</param>
        /// <param name="newStateName: the new state name."></param>
        /// <param name="machineName  : the state machine name.</param>
        /// <param name="clusterName: the cluster name."></param>
        public static void updateStateActionDBState(string oldStateName, string newStateName, string machineName, string clusterName)
        {
        }

        /// <summary>
        /// This method updates a state misuse point into the database.
        /// </summary>
        /// <param name="state_    : the state.</param>
        /// <param name="clusterName       : the cluster name. </param>
        public static void updateStateMisusePointDB(behaviour.model.State state_, string clusterName, string isMisusePoint)
        {
            // Set in place like updateStateTransitionMisusePoint, so the state keeps its list position.
            StateMachineDB stateMachineDB = StateMachineSerialisationEngine.deSerialiseStateMachineDB(clusterName, state_.machineName);
            if (stateMachineDB != null)
            {
                stateMachineDB.stateMachine.getState(state_.name).isMisusePoint = isMisusePoint.Equals("true");
                StateMachineSerialisationEngine.deleteStateMachineDB(state_.machineName, clusterName);
                StateMachineSerialisationEngine.serialise(state_.machineName, clusterName, stateMachineDB);
            }
        }

        /// <summary>
        /// This method updates a state mitigation point into the database.
        /// </summary>
        /// <param name="state_    : the state flag is a mitigation point.</param>
        /// <param name="clusterName       : the cluster name. </param>
        public static void updateStateMitigationPointDB(behaviour.model.State state_, string clusterName, string isMitigationPoint)
        {
        }

        /// <summary>
        /// This method updates a state action into the database.
        /// </summary>
        /// <param name="action_      : the state action.</param>
        /// <param name="clusterName       : the cluster name. </param>
        public static void updateStateActionDB(behaviour.model.Action action_, string clusterName)
        {
            // The action is replaced inside the first state named action_.stateName. It is a no-op
            // for a missing machine.
            StateMachineDB stateMachineDB = StateMachineSerialisationEngine.deSerialiseStateMachineDB(clusterName, action_.machineName);
            if (stateMachineDB != null)
            {
                StateMachineSerialisationEngine.deleteStateMachineDB(action_.machineName, clusterName);
                foreach (behaviour.model.State s in stateMachineDB.stateMachine.states)
                {
                    if (s.name.Equals(action_.stateName))
                    {
                        s.removeAction(action_.name);
                        s.addAction(action_);
                        break;
                    }
                }
                StateMachineSerialisationEngine.serialise(action_.machineName, clusterName, stateMachineDB);
            }
        }

        /// <summary>
        /// This method updates a state action misuse point into the database.
        /// </summary>
        /// <param name="action_    : the state action.</param>
        /// <param name="clusterName       : the cluster name. </param>
        public static void updateStateActionMisusePointDB(behaviour.model.Action action_, string clusterName, string isMisusePoint)
        {
            StateMachineDB stateMachineDB = StateMachineSerialisationEngine.deSerialiseStateMachineDB(clusterName, action_.machineName);
            if (stateMachineDB != null)
            {
                stateMachineDB.stateMachine.getStateAction(action_.name, action_.stateName).isMisusePoint = isMisusePoint.Equals("true");
                StateMachineSerialisationEngine.deleteStateMachineDB(action_.machineName, clusterName);
                StateMachineSerialisationEngine.serialise(action_.machineName, clusterName, stateMachineDB);
            }
        }

        /// <summary>
        /// This method updates a state action mitigation point into the database.
        /// </summary>
        /// <param name="action_    : the state action.</param>
        /// <param name="clusterName       : the cluster name. </param>
        public static void updateStateActionMitigationPointDB(behaviour.model.Action action_, string clusterName, string isMitigationPoint)
        {
        }

        /// <summary>
        /// This method retrieves all the events belonging to a state machine from the database.
        /// </summary>
        /// <param name="machineName     : the behaviour.model.machine name.</param>
        /// <param name="clusterName     : the cluster name. </param>
        public static List<behaviour.model.Event> loadAllEvents(string machineName, string clusterName)
        {
            // This returns the deserialised list itself, or null for a missing machine. Edits to
            // it are not stored.
            StateMachineDB stateMachineDB = StateMachineSerialisationEngine.deSerialiseStateMachineDB(clusterName, machineName);
            if (stateMachineDB != null)
            {
                List<behaviour.model.Event> events = stateMachineDB.stateMachine.events;
                return events;
            }
            else
                return null;
        }

        /// <summary>
        /// This method loads all states from the database, given a state machine
        /// </summary>
        /// <param name="machineName: the state machine name."></param>
        /// <param name="clusterName: the domain cluster name."></param>
        /// <returns: the state list"></returns>
        public static List<behaviour.model.State> loadAllStates(string machineName, string clusterName)
        {
            // This returns null for a missing machine, so callers that iterate must check for it.
            StateMachineDB stateMachineDB = StateMachineSerialisationEngine.deSerialiseStateMachineDB(clusterName, machineName);
            if (stateMachineDB != null)
            {
                List<behaviour.model.State> states = stateMachineDB.stateMachine.states;
                return states;
            }
            else 
                return null;
        }

        /// <summary>
        /// This method loads all sate transitions from the database, given a state machine.
        /// </summary>
        /// <param name="machineName: the state machine name."></param>
        /// <param name="clusterName: the domain cluster name."></param>
        /// <returns: the state transition list"></returns>
        public static List<behaviour.model.Transition> loadAllStateTransitions(string machineName, string clusterName)
        {
            // This returns null for a missing machine.
            StateMachineDB stateMachineDB = StateMachineSerialisationEngine.deSerialiseStateMachineDB(clusterName, machineName);
            if (stateMachineDB != null)
            {
                List<behaviour.model.Transition> transitions = stateMachineDB.stateMachine.transitions;
                return transitions;
            }
            else
                return null;
        }

        /// <summary>
        /// This method loads a state transition from the database, given its id and state machine.
        /// </summary>
        /// <param name="TransitionId: the transition id."></param>
        /// <param name="clusterName: the domain cluster name."></param>
        /// <returns: the state transition"></returns>
        public static behaviour.model.Transition loadStateTransitionDB(int transitionID, string machineName, string clusterName)
        {
            // There is no break, so if several transitions share the ID, the last in list order is
            // returned. It returns null when none match.
            StateMachineDB stateMachineDB = StateMachineSerialisationEngine.deSerialiseStateMachineDB(clusterName, machineName);
            if (stateMachineDB != null)
            {
                List<behaviour.model.Transition> transitions = stateMachineDB.stateMachine.transitions;
                behaviour.model.Transition trans = null; ;

                foreach (behaviour.model.Transition t in transitions)
                {
                    if (t.transitionID == transitionID)
                    {
                        trans = t;
                    }
                }

                return trans;
            }
            else
                return null;
        }

        /// <summary>
        /// This method loads a state transition from the database, given a state machine, events and starting/ending states.
        /// </summary>
        /// <param name="machineName: the state machine name."></param>
        /// <param name="transitionName: the transition name."></param>
        /// <param name="startState: the start state."></param>
        /// <param name="endState: the end state."></param>
        /// <param name="associateEvent: the associated event."></param>
        /// <param name="clusterName: the domain cluster name."></param>
        /// <returns: the state transition"></returns>
        public static behaviour.model.Transition loadStateTransitionDB(string machineName, string transitionName, string startState
                                                                        , string endState, string associateEvent, string clusterName)
        {
            StateMachineDB stateMachineDB = StateMachineSerialisationEngine.deSerialiseStateMachineDB(clusterName, machineName);
            if (stateMachineDB != null)
            {
                List<behaviour.model.Transition> transitions = stateMachineDB.stateMachine.transitions;
                behaviour.model.Transition trans = null; ;

                foreach (behaviour.model.Transition t in transitions)
                {
                    // All four fields must match exactly, and any of them being null throws. There
                    // is no break, so the last match wins.
                    if (t.transitionName.Equals(transitionName) && t.startState.Equals(startState) && t.endState.Equals(endState) && t.associatedEevent.Equals(associateEvent))
                    {
                        trans = t;
                    }
                }

                return trans;
            }
            else 
                return null;
        }

        /// <summary>
        /// This method retrieves all the actions from the database.
        /// </summary>
        /// <param name="machineName     : the behaviour.model.machine name.</param>
        /// <param name="stateName       : the state name. </param>
        /// <param name="clusterName     : the cluster name. </param>
        public static List<behaviour.model.Action> loadAllStateActions(string machineName, string stateName, string clusterName)
        {
            StateMachineDB stateMachineDB = StateMachineSerialisationEngine.deSerialiseStateMachineDB(clusterName, machineName);
            if (stateMachineDB != null)
            {
                // This stays null when the machine exists but has no state with this name.
                List<behaviour.model.Action> actions = null;
                foreach (behaviour.model.State s in stateMachineDB.stateMachine.states)
                {
                    if (s.name.Equals(stateName))
                    {
                        actions = s.actions;
                        break;
                    }
                }
                return actions;
            }
             else 
                return null;

        }

        /// <summary>
        /// This method retrieves all the atttributes of a state action from the database.
        /// </summary>
        /// <param name="machineName     : the behaviour.model.machine name.</param>
        /// <param name="stateName       : the state name. </param>
        /// <param name="clusterName     : the cluster name. </param>
        public static List<string> loadAllStateActionOperationalAttributes(string machineName, string stateName, string actionName, string clusterName)
        {
            StateMachineDB stateMachineDB = StateMachineSerialisationEngine.deSerialiseStateMachineDB(clusterName, machineName);
            if (stateMachineDB != null)
            {
                // This stays null when the state or action is not found. Otherwise it is the
                // action's own list.
                List<string> attributes = null;
                foreach (behaviour.model.State s in stateMachineDB.stateMachine.states)
                {
                    if (s.name.Equals(stateName))
                    {
                        foreach (behaviour.model.Action a in s.actions)
                        {
                            if (a.name.Equals(actionName))
                            {
                                attributes = a.operationalAttributes_;
                                break;
                            }

                        }
                        break; 
                    }
                }
                return attributes;
            }
            else
                return null;
        }
        /// <summary>
        /// This method retrieves an event instance from the database.
        /// </summary>
        /// <param name="eventName     : the event name.</param>
        /// <param name="machineName     : the behaviour.model.machine name.</param>
        /// <param name="clusterName     : the cluster name. </param>
        public static behaviour.model.Event loadEventDB(string eventName, string machineName
                                                    , string clusterName)
        {
            StateMachineDB stateMachineDB = StateMachineSerialisationEngine.deSerialiseStateMachineDB(clusterName, machineName);
            if (stateMachineDB != null)
            {
                behaviour.model.Event ev = null;
                // There is no break, so with duplicate event names the last one in list order is
                // returned.
                foreach (behaviour.model.Event e in stateMachineDB.stateMachine.events)
                {
                    if (e.name.Equals(eventName))
                    {
                        ev = e;
                    }
                }
                return ev;
            }
            else
                return null;
        }

        /// <summary>
        /// This method retrieves a state instance from the database.
        /// </summary>
        /// <param name="machineName     : the behaviour.model.machine name.</param>
        /// <param name="stateName       : the state name. </param>
        /// <param name="clusterName     : the cluster name. </param>
        public static behaviour.model.State loadStateDB(string stateName, string machineName, string clusterName)
        {   
            StateMachineDB stateMachineDB = StateMachineSerialisationEngine.deSerialiseStateMachineDB(clusterName, machineName);
            if (stateMachineDB != null)
            {
                behaviour.model.State state = null;
                foreach (behaviour.model.State s in stateMachineDB.stateMachine.states)
                {
                    // The first state with the name wins.
                    if (s.name.Equals(stateName))
                    {
                        state = s;
                        break;
                    }
                }
                return state;
            }
            else
                return null;
        }

        /// <summary>
        /// This method retrieves an action instance from the database.
        /// </summary>
        /// <param name="machineName     : the behaviour.model.machine name.</param>
        /// <param name="stateName       : the state name. </param>
        /// <param name="clusterName     : the cluster name. </param>
        public static behaviour.model.Action loadStateActionDB(string actionName, string stateName, string machineName, string clusterName)
        {
            StateMachineDB stateMachineDB = StateMachineSerialisationEngine.deSerialiseStateMachineDB(clusterName, machineName);
            if (stateMachineDB != null)
            {
                behaviour.model.Action action = null;
                foreach (behaviour.model.State s in stateMachineDB.stateMachine.states)
                {
                    if (s.name.Equals(stateName))
                    {
                        // This searches only the first state with the matching name. The first
                        // action with the name wins.
                        foreach (behaviour.model.Action a in s.actions)
                        {
                            if (a.name.Equals(actionName))
                            {
                                action = a;
                                break;
                            }
                        }
                        break;
                    }
                }
                return action;
            }
            else
                return null;
        }
        /// <summary>
        /// This method loads all state machines from the database, given the cluster name
        /// </summary>
        /// <param name="clusterName: the domain cluster name."></param>
        public static List<string> loadAllmachines(string clusterName)
        {
            List<string> stateMachinesList = StateMachineSerialisationEngine.getStateMachineList(clusterName);

            return stateMachinesList;
        }

        /// <summary>
        /// This method loads all cluster from the database.
        /// </summary>
        public static List<string> loadAllClusters()
        {
            List<string> domainClustersList = DomainClusterSerialisationEngine.getDomainClusterList();

            return domainClustersList;
          
        }

        /// <summary>
        /// This method loads all group functions from the database.
        /// </summary>
        /// <param name="clusterName  : the name of the domain cluster."></param>
        public static List<string> loadAllGroupFunctions(string clusterName)
        {
            List<string> gpfunctionsList = GroupFunctionSerialisationEngine.getGroupFunctionList(clusterName);

            return gpfunctionsList;

        }

        /// <summary>
        /// This method loads all policy functions from the database.
        /// </summary>
        /// <param name="clusterName  : the name of the domain cluster."></param>
        public static List<string> loadAllPolicyFunctions(string clusterName)
        {
            List<string> polfunctionsList = PolicyFunctionSerialisationEngine.getPolicyFunctionList(clusterName);

            return polfunctionsList;

        }

        /// <summary>
        /// This method loads all state machine details from the database.
        /// </summary>
        /// <param name="machineName     : the behaviour.model.machine name.</param>
        /// <param name="clusterName     : the cluster name. </param>
        public static behaviour.model.StateMachine loadStateMachineDB(string machineName, string clusterName)
        {
            StateMachineDB stateMachineDB = StateMachineSerialisationEngine.deSerialiseStateMachineDB(clusterName, machineName);
            if (stateMachineDB != null)
                return stateMachineDB.stateMachine;
            else
                return null;
        }

        /// <summary>
        /// This method adds state mitigation point to a state machine.
        /// </summary>
        /// <param name="stateName: the state name.</param>
        /// <param name="machineName_: the state's associated state machine.</param>
        /// <param name="clusterName_: the cluster name."></param>
        public static void addStateMitigationPointDB(string stateName, string machineName_, string clusterName)
        {
        }

        /// <summary>
        /// This method removes state mitigation point to a state machine.
        /// </summary>
        /// <param name="stateName: the state name.</param>
        /// <param name="machineName_: the state's associated state machine.</param>
        /// <param name="clusterName_: the cluster name."></param>
        public static void removeStateMitigationPointDB(string stateName, string machineName_, string clusterName)
        {
        }


        /// <summary>
        /// This method adds state misuse point to a state machine.
        /// </summary>
        /// <param name="stateName: the state name.</param>
        /// <param name="machineName_: the state's associated state machine.</param>
        /// <param name="clusterName_: the cluster name."></param>
        public static void addStateMisusePointDB(string stateName, string machineName_, string clusterName)
        {
            updateStateMisusePointDB(loadStateDB(stateName, machineName_, clusterName), clusterName, "true");
        }

        /// <summary>
        /// This method removes state misuse point to a state machine.
        /// </summary>
        /// <param name="stateName: the state name.</param>
        /// <param name="machineName_: the state's associated state machine.</param>
        /// <param name="clusterName_: the cluster name."></param>
        public static void removeStateMisusePointDB(string stateName, string machineName_, string clusterName)
        {
            // Clearing a misuse point also drops the state's mitigation references.
            behaviour.model.State state = loadStateDB(stateName, machineName_, clusterName);
            updateStateMisusePointDB(state, clusterName, "");
            deleteStateMitigationReferenceDB(state);
        }


        /// <summary>
        /// This method deletes a state mitigation reference from the database.
        /// </summary>
        /// <param name="state  : the state.</param>
        public static void deleteStateMitigationReferenceDB(behaviour.model.State state)
        {
            addStateMitigationReferencesDB(state.name, null, state.machineName, state.clusterName);
        }

        /// <summary>
        /// This method deletes a state action mitigation reference from the database.
        /// </summary>
        /// <param name="action  : the state action.</param>
        public static void deleteStateActionMitigationReferenceDB(behaviour.model.Action action)
        {
            addStateActionMitigationReferencesDB(action.name, action.stateName, null, action.machineName, action.clusterName);
        }

        /// <summary>
        /// This method adds state action mitigation point to a state machine.
        /// </summary>
        /// <param name="actionName  : the action name.</param>
        public static void addStateActionMitigationPointDB(string actionName, string stateName, string machineName_, string clusterName)
        {
            // The string "true" marks the point, and the remove methods pass an empty string to
            // clear it.
            behaviour.model.Action action = loadStateActionDB(actionName,stateName,machineName_,clusterName);

            updateStateActionMitigationPointDB(action,clusterName,"true");
        }

        /// <summary>
        /// This method removes state action mitigation point to a state machine.
        /// </summary>
        /// <param name="actionName  : the action name.</param>
        public static void removeStateActionMitigationPointDB(string actionName, string stateName, string machineName_, string clusterName)
        {
            // An empty string clears the flag.
            behaviour.model.Action action = loadStateActionDB(actionName, stateName, machineName_, clusterName);
            updateStateActionMitigationPointDB(action, clusterName, "");
        }

        /// <summary>
        /// This method adds state action misuse point to a state machine.
        /// </summary>
        /// <param name="actionName  : the action name.</param>
        public static void addStateActionMisusePointDB(string actionName, string stateName, string machineName_, string clusterName)
        {
            updateStateActionMisusePointDB(loadStateActionDB(actionName, stateName, machineName_, clusterName), clusterName, "true");
        }

        /// <summary>
        /// This method removes state action misuse point to a state machine.
        /// </summary>
        /// <param name="actionName  : the action name.</param>
        public static void removeStateActionMisusePointDB(string actionName, string stateName, string machineName_, string clusterName)
        {
            // Clearing a misuse point also drops the action's mitigation references.
            behaviour.model.Action action = loadStateActionDB(actionName, stateName, machineName_, clusterName);
            updateStateActionMisusePointDB(action, clusterName, "");
            deleteStateActionMitigationReferenceDB(action);
        }

        /// <summary>
        /// This method adds event mitigation point to a state machine.
        /// </summary>
        /// <param name="eventName  : the event name.</param>
        public static void addEventMitigationPointDB(string eventName, string machineName_, string clusterName)
        {
            behaviour.model.Event ev = loadEventDB(eventName, machineName_, clusterName);

            updateEventMitigationPoint(ev,clusterName,"true");
        }

        /// <summary>
        /// This method removes event mitigation point to a state machine.
        /// </summary>
        /// <param name="eventName  : the event name.</param>
        public static void removeEventMitigationPointDB(string eventName, string machineName_, string clusterName)
        {
            behaviour.model.Event ev = loadEventDB(eventName, machineName_, clusterName);
            updateEventMitigationPoint(ev, clusterName, "");
        }

        /// <summary>
        /// This method removes event misuse point to a state machine.
        /// </summary>
        /// <param name="eventName  : the event name.</param>
        public static void removeEventMisusePointDB(string eventName, string machineName_, string clusterName)
        {
            behaviour.model.Event ev = loadEventDB(eventName, machineName_, clusterName);
            updateEventMisusePoint(ev, clusterName, "");
        }

        /// <summary>
        /// This method adds event misuse point to a state machine.
        /// </summary>
        /// <param name="eventName  : the eventName .</param>
        public static void addEventMisusePointDB(string eventName, string machineName_, string clusterName)
        {
            behaviour.model.Event ev = loadEventDB(eventName, machineName_, clusterName);
            updateEventMisusePoint(ev,clusterName,"true");
        }

        /// <summary>
        /// This method adds misuse point to a transition.
        /// </summary>
        /// <param name="transitionName: the transition name.</param>
        /// <param name="startState: the transtions's start state.</param>
        /// <param name="endState: the transtions's end state.</param>
        /// <param name="associatedEvent: the transtions's associated event.</param>
        /// <param name="machineName: the state's associated state machine.</param>
        /// <param name="clusterName: the cluster name."></param>
        public static void addTransitionMisusePointDB(string transitionName_t, string startState_t
                                                                            , string endState_t
                                                                            , string associatedEvent_t
                                                                            , string machineName_t, string clusterName)
        {
            // The transition is found by its name, start state, end state and event together. It
            // may be null if none match.
            behaviour.model.Transition trans = loadStateTransitionDB(machineName_t, transitionName_t, startState_t, endState_t, associatedEvent_t, clusterName); ;

            updateStateTransitionMisusePoint(trans, clusterName, "true");
        }

        /// <summary>
        /// This method removes misuse point to a transition.
        /// </summary>
        /// <param name="transitionName: the transition name.</param>
        /// <param name="startState: the transtions's start state.</param>
        /// <param name="endState: the transtions's end state.</param>
        /// <param name="associatedEvent: the transtions's associated event.</param>
        /// <param name="machineName: the state's associated state machine.</param>
        /// <param name="clusterName: the cluster name."></param>
        public static void removeTransitionMisusePointDB(string transitionName_t, string startState_t
                                                                            , string endState_t
                                                                            , string associatedEvent_t
                                                                            , string machineName_t, string clusterName)
        {
            behaviour.model.Transition trans = loadStateTransitionDB(machineName_t, transitionName_t, startState_t, endState_t, associatedEvent_t, clusterName); ;

            // Clearing a misuse point also drops the transition's mitigation reference.
            updateStateTransitionMisusePoint(trans, clusterName, "");

            deleteStateTransitionMitigationReferenceDB(trans);
        }

        /// <summary>
        /// This method deletes a state transition mitigation reference from the database.
        /// </summary>
        /// <param name="trans  : the state transition.</param>
        public static void deleteStateTransitionMitigationReferenceDB(behaviour.model.Transition trans)
        {
            addTransitionMitigationReferencesDB(trans.transitionName, null, trans.machineName, trans.clusterName);
        }

        /// <summary>
        /// This method adds mitigation point to a transition.
        /// </summary>
        /// <param name="transitionName: the transition name.</param>
        /// <param name="startState: the transtions's start state.</param>
        /// <param name="endState: the transtions's end state.</param>
        /// <param name="associatedEvent: the transtions's associated event.</param>
        /// <param name="machineName: the state's associated state machine.</param>
        /// <param name="clusterName: the cluster name."></param>
        public static void addTransitionMitigationPointDB(string transitionName_t, string startState_t
                                                                            , string endState_t
                                                                            , string associatedEvent_t
                                                                            , string machineName_t, string clusterName)
        {
            behaviour.model.Transition trans = loadStateTransitionDB(machineName_t, transitionName_t, startState_t, endState_t, associatedEvent_t, clusterName);

            updateStateTransitionMitigationPoint(trans, clusterName, "true");
        }

        /// <summary>
        /// This method removes mitigation point to a transition.
        /// </summary>
        /// <param name="transitionName: the transition name.</param>
        /// <param name="startState: the transtions's start state.</param>
        /// <param name="endState: the transtions's end state.</param>
        /// <param name="associatedEvent: the transtions's associated event.</param>
        /// <param name="machineName: the state's associated state machine.</param>
        /// <param name="clusterName: the cluster name."></param>
        public static void removeTransitionMitigationPointDB(string transitionName_t, string startState_t
                                                                            , string endState_t
                                                                            , string associatedEvent_t
                                                                            , string machineName_t, string clusterName)
        {
            behaviour.model.Transition trans = loadStateTransitionDB(machineName_t, transitionName_t, startState_t, endState_t, associatedEvent_t, clusterName);

            updateStateTransitionMitigationPoint(trans, clusterName, "");
        }

        /// <summary>
        /// This method loads state action mitigation reference from the database
        /// </summary>
        /// <param name="actionName: the action name."></param>
        /// <param name="stateName: the state name."></param>
        /// <param name="machineName_: the state's statemachine."></param>
        /// <param name="clusterName: the domain cluster name."></param>
        /// <returns: MitigationReferences"></returns>
        public static MitigationReferences loadStateActionMitigationReferencesDB(string actionName, string stateName, string machineName_, string clusterName)
        {
            // A new, empty MitigationReferences when none is stored with the action.
            MitigationReferences seqs = loadStateActionDB(actionName, stateName, machineName_, clusterName).mitigationReferences;
            return seqs ?? new MitigationReferences();
        }

        /// <summary>
        /// This method add state action mitigation reference to the database
        /// </summary>
        /// <param name="stateName: the state name."></param>
        /// <param name="m_ref: a mitigation reference."></param>
        /// <param name="machineName_: the state's statemachine."></param>
        /// <param name="clusterName: the domain cluster name."></param>
        public static void addStateActionMitigationReferencesDB(string actionName, string stateName, MitigationReferences m_ref, string machineName_, string clusterName)
        {
            // The references are stored with the action itself; null drops them.
            StateMachineDB stateMachineDB = StateMachineSerialisationEngine.deSerialiseStateMachineDB(clusterName, machineName_);
            if (stateMachineDB != null)
            {
                stateMachineDB.stateMachine.getStateAction(actionName, stateName).mitigationReferences = m_ref;
                StateMachineSerialisationEngine.deleteStateMachineDB(machineName_, clusterName);
                StateMachineSerialisationEngine.serialise(machineName_, clusterName, stateMachineDB);
            }
        }


        /// <summary>
        /// This method filter state action mitigation reference to avoid duplicates.
        /// </summary>
        /// <param name="actionName: the action name."></param>
        /// <param name="stateName: the state name."></param>
        /// <param name="m_ref: a mitigation reference."></param>
        /// <param name="machineName_: the state's statemachine."></param>
        /// <param name="clusterName: the domain cluster name."></param>
        public static void filterStateActionMitigationReferences(string actionName, string stateName, MitigationReferences m_ref, string machineName_, string clusterName)
        {
        }

        /// <summary>
        /// This method add state mitigation reference to the database
        /// </summary>
        /// <param name="stateName: the state name."></param>
        /// <param name="m_ref: a mitigation reference."></param>
        /// <param name="machineName_: the state's statemachine."></param>
        /// <param name="clusterName: the domain cluster name."></param>
        public static void addStateMitigationReferencesDB(string stateName, MitigationReferences m_ref, string machineName_, string clusterName)
        {
            // The references are stored with the state itself; null drops them.
            StateMachineDB stateMachineDB = StateMachineSerialisationEngine.deSerialiseStateMachineDB(clusterName, machineName_);
            if (stateMachineDB != null)
            {
                stateMachineDB.stateMachine.getState(stateName).mitigationReferences = m_ref;
                StateMachineSerialisationEngine.deleteStateMachineDB(machineName_, clusterName);
                StateMachineSerialisationEngine.serialise(machineName_, clusterName, stateMachineDB);
            }
        }

        /// <summary>
        /// This method update state mitigation reference to avoid duplicates.
        /// </summary>
        /// <param name="s_db: the state mitigation reference."></param>
        /// <param name="mitigationSeqRefIndex: the mitigation seq reference."></param>
        public static void updateStateMitigationReferences(StateMitigationReferenceDB s_db, int mitigationSeqRefIndex)
        {
        }

        /// <summary>
        /// This method filter a state mitigation reference to avoid duplicates.
        /// </summary>
        /// <param name="stateName: the state name."></param>
        /// <param name="m_ref: a mitigation reference."></param>
        /// <param name="machineName_: the state's statemachine."></param>
        /// <param name="clusterName: the domain cluster name."></param>
        public static void filterStateMitigationReferences(string stateName, MitigationReferences m_ref, string machineName_, string clusterName)
        {
        }


        /// <summary>
        /// This method checks if a mitigation reference is null.
        /// </summary>
        /// <param name="stateName: the state name."></param>
        /// <param name="machineName_: the state's statemachine."></param>
        /// <param name="clusterName: the domain cluster name."></param>
        public static bool containsNullStateMitigationReferences(string stateName, string machineName_, string clusterName)
        {

            // This always returns false.
            bool retval = false;
            return retval;
        }

        /// <summary>
        /// This method loads a mitigation reference for a state.
        /// </summary>
        /// <param name="stateName: the state name."></param>
        /// <param name="machineName_: the state's statemachine."></param>
        /// <param name="clusterName: the domain cluster name."></param>
        public static MitigationReferences loadStateMitigationReferencesDB(string stateName, string machineName_, string clusterName)
        {
            // A new, empty MitigationReferences when none is stored with the state.
            MitigationReferences seqs = loadStateDB(stateName, machineName_, clusterName).mitigationReferences;

            return seqs ?? new MitigationReferences();
        }

        /// <summary>
        /// This method add transition mitigation reference to the database
        /// </summary>
        /// <param name="transitionName: the transition name."></param>
        /// <param name="m_ref: a mitigation reference."></param>
        /// <param name="machineName_: the transitions's statemachine."></param>
        /// <param name="clusterName: the domain cluster name."></param>
        public static void addTransitionMitigationReferencesDB(string transitionName, MitigationReferences m_ref, string machineName_, string clusterName)
        {
            // The references are stored with the first transition of this name, as
            // updateStateTransitionDB matches by name; null drops them.
            StateMachineDB stateMachineDB = StateMachineSerialisationEngine.deSerialiseStateMachineDB(clusterName, machineName_);
            if (stateMachineDB != null)
            {
                StateMachineSerialisationEngine.deleteStateMachineDB(machineName_, clusterName);
                foreach (behaviour.model.Transition t in stateMachineDB.stateMachine.transitions)
                {
                    if (t.transitionName.Equals(transitionName))
                    {
                        t.mitigationReferences = m_ref;
                        break;
                    }
                }
                StateMachineSerialisationEngine.serialise(machineName_, clusterName, stateMachineDB);
            }
        }

        /// <summary>
        /// This method update transition mitigation reference to avoid duplicates.
        /// </summary>
        /// <param name="t_db: transition mitigtion reference."></param>
        /// <param name="mitigationSeqRefIndex: tshe mitigtion seq reference."></param>
        public static void updateTransitionMitigationReferences(TransitionMitigationReferenceDB t_db, int mitigationSeqRefIndex)
        {
        }

        /// <summary>
        /// This method filter a transition mitigation reference to avoid duplicates.
        /// </summary>
        /// <param name="transitionName: the sate transtitiion name."></param>
        /// <param name="m_ref: a mitigation reference."></param>
        /// <param name="machineName_: the state's statemachine."></param>
        /// <param name="clusterName: the domain cluster name."></param>
        public static void filterTransitionMitigationReferences(string transitionName, MitigationReferences m_ref, string machineName_, string clusterName)
        {
        }


        /// <summary>
        /// This method checks if a mitigation reference is null.
        /// </summary>
        /// <param name="transitionName: the transition name."></param>
        /// <param name="machineName_: the transition's statemachine."></param>
        /// <param name="clusterName: the domain cluster name."></param>
        public static bool containsNullTransitionMitigationReferences(string transitionName, string machineName_, string clusterName)
        {

            // This always returns false.
            bool retval = false;
            return retval;
        }

        /// <summary>
        /// This method loads a mitigation reference for a transition.
        /// </summary>
        /// <param name="transitionName: the transition name."></param>
        /// <param name="machineName_: the transition's statemachine."></param>
        /// <param name="clusterName: the domain cluster name."></param>
        public static MitigationReferences loadTransitionMitigationReferencesDB(string transitionName, string machineName_, string clusterName)
        {
            // Read from the first transition of this name. A new, empty MitigationReferences when
            // none is stored with it.
            MitigationReferences seqs = null;
            foreach (behaviour.model.Transition t in loadStateMachineDB(machineName_, clusterName).transitions)
            {
                if (t.transitionName.Equals(transitionName))
                {
                    seqs = t.mitigationReferences;
                    break;
                }
            }

            return seqs ?? new MitigationReferences();
        }
        #endregion



        #region Group Database Operations

        /// <summary>
        /// Loads a group from the database, using its name/by finding its name
        /// </summary>
        /// <param name="groupName"></param>
        /// <returns>group</returns>
        public static GroupDB findGroup(string groupName, string clusterName)
        {

            // A missing group comes back as null from the engine.
            GroupDB groupDB = GroupSerialisationEngine.deSerialiseGroupDB(clusterName, groupName);
            return groupDB;

        }

        /// <summary>
        /// This method adds an group into the database.
        /// </summary>
        /// <param name="group"></param>
        public static void addGroupDB(behaviour.model.Group group, string clusterName)
        {
            // The group is keyed by group.groupName. No existence check is made before writing.
            GroupDB groupDB = new GroupDB(group);
            GroupSerialisationEngine.serialise(group.groupName, clusterName, groupDB);

        }
        /// <summary>
        /// This method updates an group and all its related properties, such as members.
        /// </summary>
        /// <param name="group"></param>
        private static void updateGroupDB(behaviour.model.Group group_, string clusterName)
        {
            // The record is deleted and rewritten, so the passed-in group replaces the stored one,
            // members included.
            GroupSerialisationEngine.deleteGroupDB(group_.groupName, clusterName);

            GroupDB grp = new GroupDB(group_);
            GroupSerialisationEngine.serialise(group_.groupName, clusterName, grp);
        }

        /// <summary>
        /// This method deletes an group from the database.
        /// </summary>
        /// <param name="groupName    : the group name.</param>
        public static void deleteGroupDB(string groupName, string clusterName)
        {
            GroupSerialisationEngine.deleteGroupDB(groupName, clusterName);
        }


        /// <summary>
        /// This method deletes all groups of a domain cluster from the database.
        /// </summary>
        /// <param name="clusterName    : the domain cluster name.</param>
        private static void deleteGroupDBCluster(string clusterName)
        {
            // This deletes every group of the cluster.
            List<string> groupList = GroupSerialisationEngine.getGroupsList(clusterName);
            foreach (string g in groupList)
            {
                GroupSerialisationEngine.deleteGroupDB(g, clusterName);
            }
        }


        /// <summary>
        /// This method loads all group names from the database.
        /// </summary>
        /// <param name="clusterName   : the domain cluster name.</param>
        public static List<string> loadAllGroupNamesDB(string clusterName)
        {
            List<string> groupList = GroupSerialisationEngine.getGroupsList(clusterName);
            return groupList;
        }

        /// <summary>
        /// This returns null when the group is not stored.
        /// </summary>
        public static behaviour.model.Group loadGroupDB(string groupName, string clusterName)
        {
            behaviour.model.Group group = null;
            GroupDB gro = GroupSerialisationEngine.deSerialiseGroupDB(clusterName, groupName);
            if (gro != null)
            {
                group = gro.group;
            }
            return group;
        }

        /// <summary>
        /// Each group is listed at most once, because of the break, even if it holds the agent
        /// twice. Every listed group must deserialise.
        /// </summary>
        public static List<string> loadAgentAssociatedGroups(string agentName, string clusterName)
        {
            List<string> groups = new List<string>();
            List<string> groupList = GroupSerialisationEngine.getGroupsList(clusterName);
            foreach (string gn in groupList)
            {
                GroupDB gro = GroupSerialisationEngine.deSerialiseGroupDB(clusterName, gn);
                foreach (Agent a in gro.group.members)
                {
                    if (a.agentName.Equals(agentName))
                    {
                        groups.Add(gn);
                        break;
                    }
                }
            }
            return groups;
        }

        /// <summary>
        /// Group names are appended to the given agent. Calling this twice on the same object adds
        /// them twice unless Agent.addAssociatedGroup filters them.
        /// </summary>
        private static void setAssociatedGroups(Agent agent, string clusterName)
        {
            List<string> groupList = GroupSerialisationEngine.getGroupsList(clusterName);
            foreach (string gn in groupList)
            {
                GroupDB gro = GroupSerialisationEngine.deSerialiseGroupDB(clusterName, gn);
                foreach (Agent a in gro.group.members)
                {
                    if (a.agentName.Equals(agent.agentName))
                    {
                        agent.addAssociatedGroup(gn);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// This method loads all the agents assigned to a state machine from the database. 
        /// </summary>
        /// <param name="clusterName  : the domain cluster name.</param>
        public static List<Agent> loadGroupAgentDBMachine(string machineName, string clusterName)
        {
            // The same agent may belong to many groups. It is returned once, as the first group's
            // instance, and its groups are filled in by setAssociatedGroups.
            List<string> groupList = GroupSerialisationEngine.getGroupsList(clusterName);
            List<Agent> agents = new List<Agent>();
            foreach (string gn in groupList)
            {
                GroupDB gro = GroupSerialisationEngine.deSerialiseGroupDB(clusterName, gn);
                foreach (Agent a in gro.group.members)
                {
                    // Every member must have an assigned machine, or this throws.
                    if (a.assignedMachine.machineName.Equals(machineName))
                    {
                        bool found = false;
                        foreach (Agent ag in agents)
                        {
                            if (ag.agentName.Equals(a.agentName))
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            setAssociatedGroups(a, clusterName);
                            agents.Add(a);
                        }
                    }
                }
            }
            return agents;
        }


        /// <summary>
        /// This method loads all the agent names from the database.
        /// </summary>
        /// <param name="clusterName  : the domain cluster name.</param>
        public static List<string> loadAllAgentNames(string clusterName)
        {
            // Names are unique in the result, in order of first appearance across groups.
            List<string> groupList = GroupSerialisationEngine.getGroupsList(clusterName);
            List<string> names = new List<string>();
            foreach (string gn in groupList)
            {
                GroupDB gro = GroupSerialisationEngine.deSerialiseGroupDB(clusterName, gn);
                foreach (Agent a in gro.group.members)
                {
                    
                    bool found = false;
                    foreach (string name in names)
                    {
                        if (name.Equals(a.agentName))
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        names.Add(a.agentName);
                    }
   
                }
            }
            return names;
        }


        /// <summary>
        /// This method loads an agent record from the database.
        /// </summary>
        /// <param name="agentName    : the agent name.</param>
        /// <param name="clusterName  : the domain cluster name.</param>
        public static Agent loadAgentDB(string agentName, string clusterName)
        {

            
            //loading distinct groups associated with a agent
            Agent agent = null;
            // The agent object returned is the instance from the first group found. The names of
            // all groups holding the agent are added to it, and the instances in later groups are
            // not used.
            List<string> groupList = GroupSerialisationEngine.getGroupsList(clusterName);
            foreach (string gn in groupList)
            {
                GroupDB gro = GroupSerialisationEngine.deSerialiseGroupDB(clusterName, gn);
                foreach (Agent a in gro.group.members)
                {
                    if (a.agentName.Equals(agentName))
                    {
                        if (agent == null)
                        {
                            agent = a;
                        }
                        agent.addAssociatedGroup(gn);
                        break;
                    }
                }

            }

            // This returns null when no group contains the agent.
            return agent;


        }

        /// <summary>
        /// This method removes an agent from a group in the database.
        /// </summary>
        /// <param name="groupName    : the group name.</param>
        public static void deleteGroupAgentDB(string agentName, string groupName, string clusterName)
        {
            // The group must exist. Only the first member with this name is removed, and the group
            // is rewritten either way.
            GroupDB gro = GroupSerialisationEngine.deSerialiseGroupDB(clusterName, groupName);
            GroupSerialisationEngine.deleteGroupDB(groupName, clusterName);
            foreach (Agent a in gro.group.members)
            {
                if (a.agentName.Equals(agentName))
                {
                    gro.group.removeAgent(a);
                    break;
                }
            }
            GroupSerialisationEngine.serialise(groupName, clusterName, gro);
        }


        /// <summary>
        /// The agent is looked up in one group only, but its associated groups are filled in from
        /// every group of the cluster.
        /// </summary>
        public static Agent loadGroupAgentDB(string agentName, string groupName, string clusterName)
        {
            Agent ag_out = null;
            GroupDB gro = GroupSerialisationEngine.deSerialiseGroupDB(clusterName, groupName);
            foreach (Agent a in gro.group.members)
            {
                if (a.agentName.Equals(agentName))
                {
                    if (ag_out == null)
                    {
                        ag_out = a;
                    }
                    setAssociatedGroups(ag_out, clusterName);
                    break;
                }
            }

            return ag_out;
        }
        /// <summary>
        /// This method loads an actors in a group record from the database.
        /// </summary>
        /// <param name="groupList    : the group list.</param>
        /// <param name="clusterName  : the domain cluster name.</param>
        public static List<string> loadAgentsInGroupDB(List<string> groupList, string clusterName)
        {
            // Names are unique in the result. Every name in groupList must be a stored group.
            List<string> names = new List<string>();
            foreach (string gn in groupList)
            {

                GroupDB gro = GroupSerialisationEngine.deSerialiseGroupDB(clusterName, gn);
                foreach (Agent a in gro.group.members)
                {
                    bool found = false;
                    foreach (string n in names)
                    {
                        if (n.Equals(a.agentName))
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        names.Add(a.agentName);
                    }
                }
            }
            return names;
        }

        /// <summary>
        /// Retrieves the description of the adaptation.
        /// </summary>
        /// <param name="adaptationSeqNo :adaptation sequenece number.></param>
        /// <returns></returns>
        public static ThreatAdaptationActionDescDB getAdaptationDescription(int adaptationSeqNo, string subjectAgentName)
        {
            // Lookup is by sequence number and subject agent. The number is the key that
            // writeAdaptationDescription wrote.
            ThreatAdaptationActionDescDB searchTaaDescDB = ThreatAdaptationActionDescSerialisationEngine.deSerialiseAdaptationHistory(adaptationSeqNo, subjectAgentName);
            return searchTaaDescDB;
         }

        /// <summary>
        /// Records the description of the adaptation.
        /// </summary>
        /// <param name="ad :the adaptation descriptor.></param>
        public static void writeAdaptationDescription(AdaptationDescriptor ad, 
                                                      string violatingPolicyStatement, string threatMessageTransition, string violatingContext, 
                                                      string rationale, int seqTimeline, string subjectAgentName)
        { 
            ThreatAdaptationActionDescDB taaDescDB = new ThreatAdaptationActionDescDB(ad, violatingPolicyStatement, threatMessageTransition, violatingContext, rationale, seqTimeline);
            // The key is the current counter as a string, for example "1" for the first write in a
            // process. Because the counter is not reset per agent, one agent's keys may skip
            // numbers.
            string adaptationSeq = "" + adaptationSeqNo;
            ThreatAdaptationActionDescSerialisationEngine.serialise(adaptationSeq, subjectAgentName, taaDescDB);

            // The counter advances only after the serialise call returns. A throw there leaves the
            // number free for reuse.
            adaptationSeqNo++;
        }
        /// <summary>
        /// This builds display strings from a descriptor. Lists are joined with ", ", and a bare
        /// "\r" (no "\n") is inserted every few items to wrap long text.
        /// </summary>
        public static behaviour.adaptation.AdaptationDescriptorBinding getAdaptationProperties(behaviour.adaptation.AdaptationDescriptor ad, 
                                                      string violatingPolicyStatement, string threatMessageTransition, string violatingContext,
                                                      string rationale, int seqTimeline, string subjectAgentName)
        {
            behaviour.adaptation.AdaptationDescriptorBinding adb = new AdaptationDescriptorBinding();
            
            adb.seqTimeline = "" + seqTimeline;

            
            //*Bindings elements procesed for visualising the database entries

            //----(sensitivity_level--operational--object--attributes--Setup
            string attS = "";
            // i counts items so the separator is left off after the last one. j counts items for
            // the line break.
            int i = 0;
            int j = 1;
            foreach (Attribute att in ad.threathenedOperationalAttributes)
            {
                Attribute att_s = (Attribute)att;
                attS = attS + att_s.name + "=" + att_s.sensitivityLevel;    
                if (i < ad.threathenedOperationalAttributes.Count() - 1)
                {
                    attS = attS + ", ";
                }
                i++;
                // With j reset to 1 and then incremented to 2, the condition holds again on the
                // very next item. The break comes after the second item and then after every item:
                // for 4 attributes the result is "a=1, b=2, \rc=3, \rd=4\r".
                if (j == 2)
                {
                    attS = attS + "" + "\r";
                    j = 1;
                }
                j++;
            }
 
            adb.attSensLevel = attS;
            // The numeric constant is turned into a string with the current culture's format.
            adb.SLConstant = "" + ad.sensitivity_level_constant;
            
            string alufelist = "";
            i = 0;
            j = 1;
            foreach (double autility in ad.sensitivity_level_utilitys)
            {
                double alu = (double)autility;
                // Doubles are appended in the current culture's format, so the decimal separator
                // may be a comma, which is also the list separator.
                alufelist = alufelist + alu;    
                if (i < ad.sensitivity_level_utilitys.Count() - 1)
                {
                    alufelist = alufelist + ", ";
                }
                i++;
                // The first break comes after the 5th value and then after every 4th. For 13
                // values the breaks fall after values 5, 9 and 13.
                if (j == 5)
                {
                    alufelist = alufelist + "" + "\r";
                    j = 1;
                }
                j++;
            }
            adb.SLUtilities = alufelist;

             attS = "";
            i = 0;
            j = 1;
            foreach (Attribute att in ad.threathenedOperationalAttributes)
            {
                Attribute att_s = (Attribute)att;
                attS = attS + att_s.name + "=" + att_s.obfuscationLevel ;    
                if (i < ad.threathenedOperationalAttributes.Count() - 1)
                {
                    attS = attS + ", ";
                }
                i++;
                // This uses the same wrapping as the sensitivity list: after the 2nd attribute,
                // then after each one.
                if (j == 2)
                {
                    attS = attS + "" + "\r";
                    j = 1;
                }
                j++;
            }
            
           
            adb.attObfsLevel = attS;
            adb.OLConstant = "" + ad.obf_level_constant;

            alufelist = "";
            i = 0;
            j = 1;
            foreach (double autility in ad.obf_level_utilitys)
            {
                double alu = (double)autility;
                alufelist = alufelist + alu;    
                if (i < ad.obf_level_utilitys.Count() - 1)
                {
                    alufelist = alufelist + ", ";
                }
                i++;
                if (j == 5)
                {
                    alufelist = alufelist + "" + "\r";
                    j = 1;
                }
                j++;
            }
            adb.OLUtilities = alufelist;

            attS = "";
            i = 0;
            j = 1;
            foreach (string decisions in ad.decisions)
            {
                attS = attS + decisions;
                if (i < ad.decisions.Count() - 1)
                {
                    attS = attS + ", ";
                }
                
                i++;
                // The first break comes after the 4th decision, then after every 3rd, that is
                // after items 4, 7 and 10.
                if (j == 4)
                {
                    attS = attS + "" + "\r";
                    j = 1;
                }
                j++;
            }
            adb.attAdaptationAction = attS;

            alufelist = "";
            i = 0;
            j = 1;
            foreach(double aufs in ad.maxUtilityFunctions)
            {
                double alu =(double)aufs;
                alufelist = alufelist+ alu;    
                if ( i < ad.maxUtilityFunctions.Count()-1)
                {
                    alufelist = alufelist + ", ";
                }
                i++;
                // In this overload the expected utilities wrap like the other utility lists: after
                // the 5th value, then every 4th.
                if (j == 5)
                {
                    alufelist = alufelist + "" + "\r";
                    j = 1;
                }
                j++;
            }
           adb.attExpectedUtility = alufelist;

           adb.adaptationRule = ad.adaptationRule;
           adb.metaAdaptationRule = ad.metaAdaptationRule;

            string tStr = "";
            tStr += "(";
            // j is set once, outside the loop over inner lists, so the wrap count runs on across
            // all the bracketed lists instead of restarting inside each "[...]".
            j = 1;
            foreach (List<string> tHaAFs in ad.h_adaptationActionss)
            {
                i = 0;
                tStr += "[";
                foreach (string tHaAF in tHaAFs)
                {
                    tStr += tHaAF;
                    if (i < tHaAFs.Count() - 1)
                    {
                        tStr += ", ";
                    }
                    i++;
                    // The first break falls after the 4th action counted across all lists, then
                    // after every 3rd.
                    if (j == 4)
                    {
                        tStr += "" + "\r";
                        j = 1;
                    }
                    j++;
                }
                tStr += "]";
                
                
            }
            tStr += ")";
            adb.historyAdaptationActions = tStr;

            alufelist = "";
            i = 0;
            j = 1;
            foreach (double tMUF in ad.threatFrequencys)
            {
                double tttf = (double)tMUF;
                alufelist = alufelist + tttf;
                if (i < ad.threatFrequencys.Count() - 1)
                {
                    alufelist = alufelist + ", ";
                }
                i++;
                // Here j restarts at 0, so after the increment it is 1 again. This list breaks
                // after every 2nd value: for 5 values, after values 2 and 4.
                if (j == 2)
                {
                    alufelist = alufelist + "" + "\r";
                    j = 0;
                }
                j++;
            }

            adb.threatFrequencies = alufelist;

            // The descriptor's own aggregated action is copied as is, without formatting.
            adb.aggregateAdaptationAction = ad.adaptationAction;
            return adb;
        }


        /// <summary>
        /// This formats a stored record with the same rules as the overload above. A null record,
        /// such as a missed lookup in getAdaptationDescription, gives null.
        /// </summary>
        public static behaviour.adaptation.AdaptationDescriptorBinding getAdaptationProperties(ThreatAdaptationActionDescDB taa_db)
        {
            if (taa_db == null)
                return null;

                    behaviour.adaptation.AdaptationDescriptor ad = taa_db.ad;
                    string violatingPolicyStatement = taa_db.violatingPolicyStatement;
                    string threatMessageTransition = taa_db.threatMessageTransition;
                    string violatingContext = taa_db.violatingContext;
                    string rationale = taa_db.rationale;
                    int seqTimeline = taa_db.seqTimeline;
                    behaviour.adaptation.AdaptationDescriptorBinding adb = new AdaptationDescriptorBinding();

                    adb.seqTimeline = "" + seqTimeline;


                    //*Bindings elements procesed for visualising the database entries

                    //----(sensitivity_level--operational--object--attributes--Setup
                    string attS = "";
                    int i = 0;
                    int j = 1;
                    foreach (Attribute att in ad.threathenedOperationalAttributes)
                    {
                        Attribute att_s = (Attribute)att;
                        attS = attS + att_s.name + "=" + att_s.sensitivityLevel;
                        if (i < ad.threathenedOperationalAttributes.Count() - 1)
                        {
                            attS = attS + ", ";
                        }
                        i++;
                        if (j == 2)
                        {
                            attS = attS + "" + "\r";
                            j = 1;
                        }
                        j++;
                    }

                    adb.attSensLevel = attS;
                    adb.SLConstant = "" + ad.sensitivity_level_constant;

                    string alufelist = "";
                    i = 0;
                    j = 1;
                    foreach (double autility in ad.sensitivity_level_utilitys)
                    {
                        double alu = (double)autility;
                        alufelist = alufelist + alu;
                        if (i < ad.sensitivity_level_utilitys.Count() - 1)
                        {
                            alufelist = alufelist + ", ";
                        }
                        i++;
                        if (j == 5)
                        {
                            alufelist = alufelist + "" + "\r";
                            j = 1;
                        }
                        j++;
                    }
                    adb.SLUtilities = alufelist;

                    attS = "";
                    i = 0;
                    j = 1;
                    foreach (Attribute att in ad.threathenedOperationalAttributes)
                    {
                        Attribute att_s = (Attribute)att;
                        attS = attS + att_s.name + "=" + att_s.obfuscationLevel;
                        if (i < ad.threathenedOperationalAttributes.Count() - 1)
                        {
                            attS = attS + ", ";
                        }
                        i++;
                        if (j == 2)
                        {
                            attS = attS + "" + "\r";
                            j = 1;
                        }
                        j++;
                    }


                    adb.attObfsLevel = attS;
                    adb.OLConstant = "" + ad.obf_level_constant;

                    alufelist = "";
                    i = 0;
                    j = 1;
                    foreach (double autility in ad.obf_level_utilitys)
                    {
                        double alu = (double)autility;
                        alufelist = alufelist + alu;
                        if (i < ad.obf_level_utilitys.Count() - 1)
                        {
                            alufelist = alufelist + ", ";
                        }
                        i++;
                        if (j == 5)
                        {
                            alufelist = alufelist + "" + "\r";
                            j = 1;
                        }
                        j++;
                    }
                    adb.OLUtilities = alufelist;

                    attS = "";
                    i = 0;
                    j = 1;
                    foreach (string decisions in ad.decisions)
                    {
                        attS = attS + decisions;
                        if (i < ad.decisions.Count() - 1)
                        {
                            attS = attS + ", ";
                        }

                        i++;
                        if (j == 4)
                        {
                            attS = attS + "" + "\r";
                            j = 1;
                        }
                        j++;
                    }
                    adb.attAdaptationAction = attS;

                    alufelist = "";
                    i = 0;
                    j = 1;
                    foreach (double aufs in ad.maxUtilityFunctions)
                    {
                        double alu = (double)aufs;
                        alufelist = alufelist + alu;
                        if (i < ad.maxUtilityFunctions.Count() - 1)
                        {
                            alufelist = alufelist + ", ";
                        }
                        i++;
                        // Unlike the other overload, expected utilities wrap with j == 4 here: the
                        // first break comes after the 4th value, then after every 3rd.
                        if (j == 4)
                        {
                            alufelist = alufelist + "" + "\r";
                            j = 1;
                        }
                        j++;
                    }
                    adb.attExpectedUtility = alufelist;

                    adb.adaptationRule = ad.adaptationRule;
                    adb.metaAdaptationRule = ad.metaAdaptationRule;

                    string tStr = "";
                    tStr += "(";
                    foreach (List<string> tHaAFs in ad.h_adaptationActionss)
                    {
                        i = 0;
                        // Here j restarts for every bracketed list, so wrapping counts within each
                        // "[...]" only. The first break comes after its 4th action, then after
                        // every 3rd.
                        j = 1;
                        tStr += "[";
                        foreach (string tHaAF in tHaAFs)
                        {
                            tStr += tHaAF;
                            if (i < tHaAFs.Count() - 1)
                            {
                                tStr += ", ";
                            }
                            i++;
                            if (j == 4)
                            {
                                tStr += "" + "\r";
                                j = 1;
                            }
                            j++;
                        }
                        tStr += "]";
                    }
                    tStr += ")";
                    adb.historyAdaptationActions = tStr;

                    alufelist = "";
                    i = 0;
                    j = 1;
                    foreach (double tMUF in ad.threatFrequencys)
                    {
                        double tttf = (double)tMUF;
                        alufelist = alufelist + tttf;
                        if (i < ad.threatFrequencys.Count() - 1)
                        {
                            alufelist = alufelist + ", ";
                        }
                        i++;
                        if (j == 2)
                        {
                            alufelist = alufelist + "" + "\r";
                            // This list breaks after every 2nd value, because j restarts at 0.
                            j = 0;
                        }
                        j++;
                    }

                    adb.threatFrequencies = alufelist;

                    adb.aggregateAdaptationAction = ad.adaptationAction;
                    return adb;

        }

        #endregion
    }
}
