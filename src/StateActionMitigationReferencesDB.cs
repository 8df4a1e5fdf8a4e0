/*
 * Maps one row of dbo.StateActionMitigationReferencesDB for LINQ to SQL, with
 * mitigationReferenceID as the database-generated primary key. Four required text columns hold an
 * action, state, cluster and machine name, and four nullable integer columns hold referenced
 * transition, state and action IDs plus a sequence index. Every setter shares one pattern of
 * equality check, PropertyChanging, assignment and PropertyChanged, with the events raised through
 * the two protected Send methods at the end.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq.Expressions;

namespace PMisuseAn
{
	[Table(Name = "dbo.StateActionMitigationReferencesDB")]
	public class StateActionMitigationReferencesDB : INotifyPropertyChanging, INotifyPropertyChanged
    {
		
		/// <summary>
		/// Shared empty-name args reused for each PropertyChanging raise, so handlers cannot tell
		/// from the args which column is changing.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _mitigationReferenceID;
		
		private string _actionName;
		
		private string _stateName;
		
		private string _clusterName;

		private string _machineName;
		
		private System.Nullable<int> _referencedTransitionID;
		
		private System.Nullable<int> _referencedStateID;
		
		private System.Nullable<int> _referencedActionID;
		
		private System.Nullable<int> _sequenceIndex;

        public StateActionMitigationReferencesDB()
        {
        }
		
		/// <summary>
		/// Identity key filled by the database on insert and read back through AutoSync.OnInsert; a
		/// new object holds 0 until SubmitChanges inserts it.
		/// </summary>
		[Column(Storage="_mitigationReferenceID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int mitigationReferenceID
		{
			get
			{
				return this._mitigationReferenceID;
			}
			set
			{
				if ((this._mitigationReferenceID != value))
				{
					this.SendPropertyChanging();
					this._mitigationReferenceID = value;
					this.SendPropertyChanged("mitigationReferenceID");
				}
			}
		}
		
		/// <summary>
		/// NOT NULL column of at most 50 characters; CanBeNull=false tells LINQ to SQL that null is
		/// not a valid value for this member, and the three name columns below carry the same
		/// constraint.
		/// </summary>
		[Column(Storage="_actionName", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string actionName
        {
            get
            {
                return this._actionName;
            }
            set
            {
                if ((this._actionName != value))
                {
                    this.SendPropertyChanging();
                    this._actionName = value;
                    this.SendPropertyChanged("actionName");
                }
            }
        }

		[Column(Storage = "_stateName", DbType = "NVarChar(50) NOT NULL", CanBeNull = false)]
		public string stateName
		{
			get
			{
				return this._stateName;
			}
			set
			{
				if ((this._stateName != value))
				{
					this.SendPropertyChanging();
					this._stateName = value;
					this.SendPropertyChanged("stateName");
				}
			}
		}

        [Column(Storage = "_clusterName", DbType = "NVarChar(50) NOT NULL", CanBeNull = false)]
		public string clusterName
        {
            get
            {
                return this._clusterName;
            }
            set
            {
                if ((this._clusterName != value))
                {
                    this.SendPropertyChanging();
                    this._clusterName = value;
                    this.SendPropertyChanged("clusterName");
                }
            }
        }

		[Column(Storage = "_machineName", DbType = "NVarChar(50) NOT NULL", CanBeNull = false)]
        public string machineName
        {
            get
            {
                return this._machineName;
            }
            set
            {
                if ((this._machineName != value))
                {
                    this.SendPropertyChanging();
                    this._machineName = value;
                    this.SendPropertyChanged("machineName");
                }
            }
        }
		
		/// <summary>
		/// Nullable column: null is stored as SQL NULL, and each of the three referenced IDs can be
		/// set or left null independently of the others.
		/// </summary>
		[Column(Storage="_referencedTransitionID", DbType="Int")]
		public System.Nullable<int> referencedTransitionID
        {
            get
            {
                return this._referencedTransitionID;
            }
            set
            {
                // Nullable comparison: null versus null counts as equal and raises nothing, while
                // null versus 5, or 5 versus null, counts as a change and raises both events.
                if ((this._referencedTransitionID != value))
                {
                    this.SendPropertyChanging();
                    this._referencedTransitionID = value;
                    this.SendPropertyChanged("referencedTransitionID");
                }
            }
        }
		
		[Column(Storage="_referencedStateID", DbType="Int")]
		public System.Nullable<int> referencedStateID
        {
            get
			{
				return this._referencedStateID;
			}
			set
			{
				if ((this._referencedStateID != value))
				{
					this.SendPropertyChanging();
					this._referencedStateID = value;
					this.SendPropertyChanged("referencedStateID");
				}
			}
		}
		
		[Column(Storage="_referencedActionID", DbType="Int")]
		public System.Nullable<int> referencedActionID
        {
            get
            {
                return this._referencedActionID;
            }
            set
            {
                if ((this._referencedActionID != value))
                {
                    this.SendPropertyChanging();
                    this._referencedActionID = value;
                    this.SendPropertyChanged("referencedActionID");
                }
            }
        }
		
		/// <summary>
		/// Nullable integer column, so a row with no index reads back as null rather than 0.
		/// </summary>
		[Column(Storage="_sequenceIndex", DbType="Int")]
		public System.Nullable<int> sequenceIndex
		{
			get
			{
				return this._sequenceIndex;
			}
			set
			{
				if ((this._sequenceIndex != value))
				{
					this.SendPropertyChanging();
					this._sequenceIndex = value;
					this.SendPropertyChanged("sequenceIndex");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Raises PropertyChanging only when a handler is attached; setters call it before writing
		/// the field so observers can still read the old value.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		/// <summary>
		/// A new args object per call carries the name the setter passed, for example
		/// "sequenceIndex".
		/// </summary>
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
#pragma warning restore 1591
