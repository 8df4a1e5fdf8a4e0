/*
 * Serializable holder for one policy: its statement text, id, owning cluster name, and a
 * transmission principle kept as a string.
 */
using System;

namespace PMisuseAn
{
    /// <summary>
    /// The attribute lets a binary formatter write and restore the four private fields directly.
    /// </summary>
    [Serializable]
    public class Policy
    {
        string statement_;
        string id_;
        string clusterName_;
        string transmissionPrinciple_;

        public string clusterName
        {
            get { return this.clusterName_; }
            set { this.clusterName_ = value; }
        }

        /// <summary>
        /// (0) transmit statements down to sub-ordinate facets,
        /// (1) transmit statements up to super-ordinate facets
        /// </summary>
        public string transmissionPrinciple
        {
            get { return this.transmissionPrinciple_; }
            set { this.transmissionPrinciple_ = value; }
        }

        public string id
        {
            get { return this.id_; }
            set { this.id_ = value; }
        }

        public string statement
        {
            get { return this.statement_; }
            set { this.statement_ = value; }
        }
    }
}
