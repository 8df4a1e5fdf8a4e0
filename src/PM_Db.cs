#pragma warning disable 1591
namespace PMisuseAn
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Collections.Generic;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.StateDB")]
	public partial class StateDB : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// A single args object with an empty property name, shared by every instance.
		/// PropertyChanging is always raised with it, so listeners learn that this object is about
		/// to change but not which property.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private string _stateName;
		
		private string _machineName;
		
		private string _clusterName;
		
		private string _stateDescription;
		
		/// <summary>
		/// The three flag fields are strings mapped to nullable NVarChar(50) columns, so null is a
		/// valid stored value and nothing here restricts their content.
		/// </summary>
		private string _isMitigationPoint;
		
		private string _isMisusePoint;
		
		/// <summary>
		/// Filled by the database identity column; before the row is inserted it holds 0.
		/// </summary>
		private int _stateID;

        private string _isCallable;

        #region Extensibility Method Declarations
    /// <summary>
    /// Partial hooks for a second part of the class. If a hook has no body, the compiler drops both
    /// the declaration and every call to it, so the setters cost nothing extra.
    /// </summary>
    partial void OnCreated();
    partial void OnstateNameChanging(string value);
    partial void OnstateNameChanged();
    partial void OnmachineNameChanging(string value);
    partial void OnmachineNameChanged();
    partial void OnclusterNameChanging(string value);
    partial void OnclusterNameChanged();
    partial void OnstateDescriptionChanging(string value);
    partial void OnstateDescriptionChanged();
    partial void OnisMitigationPointChanging(string value);
    partial void OnisMitigationPointChanged();
    partial void OnisMisusePointChanging(string value);
    partial void OnisMisusePointChanged();
    partial void OnstateIDChanging(int value);
    partial void OnstateIDChanged();
    partial void OnisCallableChanging(string value);
    partial void OnisCallableChanged();
    #endregion
		
		/// <summary>
		/// Only runs the OnCreated hook. Every string field starts as null and stateID starts as 0
		/// until it is set or loaded.
		/// </summary>
		public StateDB()
		{
			OnCreated();
		}
		
		/// <summary>
		/// CanBeNull=false and NOT NULL only describe the column to the mapping; the setter itself
		/// still accepts null.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_stateName", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string stateName
		{
			get
			{
				return this._stateName;
			}
			set
			{
				// String != compares by value, so assigning "A" over "A" raises no events and
				// leaves the entity unmarked as changed.
				if ((this._stateName != value))
				{
					this.OnstateNameChanging(value);
					// PropertyChanging must fire before the field is overwritten, so that a change
					// tracker listening to it can still capture the old value.
					this.SendPropertyChanging();
					this._stateName = value;
					this.SendPropertyChanged("stateName");
					this.OnstateNameChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_machineName", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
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
					this.OnmachineNameChanging(value);
					this.SendPropertyChanging();
					this._machineName = value;
					this.SendPropertyChanged("machineName");
					this.OnmachineNameChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_clusterName", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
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
					this.OnclusterNameChanging(value);
					this.SendPropertyChanging();
					this._clusterName = value;
					this.SendPropertyChanged("clusterName");
					this.OnclusterNameChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_stateDescription", DbType="NVarChar(MAX)")]
		public string stateDescription
		{
			get
			{
				return this._stateDescription;
			}
			set
			{
				if ((this._stateDescription != value))
				{
					this.OnstateDescriptionChanging(value);
					this.SendPropertyChanging();
					this._stateDescription = value;
					this.SendPropertyChanged("stateDescription");
					this.OnstateDescriptionChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_isMitigationPoint", DbType="NVarChar(50)")]
		public string isMitigationPoint
		{
			get
			{
				return this._isMitigationPoint;
			}
			set
			{
				if ((this._isMitigationPoint != value))
				{
					this.OnisMitigationPointChanging(value);
					this.SendPropertyChanging();
					this._isMitigationPoint = value;
					this.SendPropertyChanged("isMitigationPoint");
					this.OnisMitigationPointChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_isMisusePoint", DbType="NVarChar(50)")]
		public string isMisusePoint
		{
			get
			{
				return this._isMisusePoint;
			}
			set
			{
				if ((this._isMisusePoint != value))
				{
					this.OnisMisusePointChanging(value);
					this.SendPropertyChanging();
					this._isMisusePoint = value;
					this.SendPropertyChanged("isMisusePoint");
					this.OnisMisusePointChanged();
				}
			}
		}
		
		/// <summary>
		/// IsDbGenerated marks this as the database-assigned key. AutoSync.OnInsert copies the
		/// generated value back into _stateID after an insert.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_stateID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int stateID
		{
			get
			{
				return this._stateID;
			}
			set
			{
				if ((this._stateID != value))
				{
					this.OnstateIDChanging(value);
					this.SendPropertyChanging();
					this._stateID = value;
					this.SendPropertyChanged("stateID");
					this.OnstateIDChanged();
				}
			}
		}

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_isCallable", DbType = "NVarChar(50)")]
        public string isCallable
        {
            get
            {
                return this._isCallable;
            }
            set
            {
                if ((this._isCallable != value))
                {
                    this.OnisCallableChanging(value);
                    this.SendPropertyChanging();
                    this._isCallable = value;
                    this.SendPropertyChanged("isCallable");
                    this.OnisCallableChanged();
                }
            }
        }
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Does nothing when no handler is attached. Otherwise it passes the shared empty-name args
		/// described above.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		/// <summary>
		/// Unlike the changing event, this allocates a new args object per call so it can carry the
		/// property name.
		/// </summary>
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
	
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.GroupFunctionDB")]
	public partial class GroupFunctionDB : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private string _clusterName;
		
		private string _functionName;
		
		/// <summary>
		/// Holds the parent DomainClusterDB row. Its HasLoadedOrAssignedValue stays false until the
		/// row is loaded or the DomainClusterDB property is set.
		/// </summary>
		private EntityRef<DomainClusterDB> _DomainClusterDB;

        #region Extensibility Method Declarations
    partial void OnCreated();
    partial void OnclusterNameChanging(string value);
    partial void OnclusterNameChanged();
    partial void OnfunctionNameChanging(string value);
    partial void OnfunctionNameChanged();
    #endregion
		
		public GroupFunctionDB()
		{
			// Starts with an unassigned reference, so the clusterName setter is open until a
			// parent is attached.
			this._DomainClusterDB = default(EntityRef<DomainClusterDB>);
			OnCreated();
		}
		
		/// <summary>
		/// clusterName and functionName together form the composite primary key. clusterName is
		/// also the foreign key to DomainClusterDB.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_clusterName", DbType="NVarChar(50) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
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
					// Once a parent is loaded or assigned, changing the key directly would make it
					// disagree with the parent, so the setter throws. Change DomainClusterDB
					// instead, which rewrites _clusterName.
					if (this._DomainClusterDB.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.OnclusterNameChanging(value);
					this.SendPropertyChanging();
					this._clusterName = value;
					this.SendPropertyChanged("clusterName");
					this.OnclusterNameChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_functionName", DbType="NVarChar(50) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
		public string functionName
		{
			get
			{
				return this._functionName;
			}
			set
			{
				if ((this._functionName != value))
				{
					this.OnfunctionNameChanging(value);
					this.SendPropertyChanging();
					this._functionName = value;
					this.SendPropertyChanged("functionName");
					this.OnfunctionNameChanged();
				}
			}
		}
		
		/// <summary>
		/// Links this row's clusterName to DomainClusterDB.clusterName. This side owns the foreign
		/// key.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="DomainClusterDB_GroupFunctionDB", Storage="_DomainClusterDB", ThisKey="clusterName", OtherKey="clusterName", IsForeignKey=true)]
		public DomainClusterDB DomainClusterDB
		{
			get
			{
				return this._DomainClusterDB.Entity;
			}
			set
			{
				DomainClusterDB previousValue = this._DomainClusterDB.Entity;
				// The setter also runs when the same value is assigned but nothing was loaded yet.
				// For example, a first assignment of null still marks the reference as assigned
				// and resets _clusterName.
				if (((previousValue != value) 
							|| (this._DomainClusterDB.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// The reference is cleared before this row is removed from the old
						// parent's GroupFunctionDBs. Any code run by Remove therefore already sees
						// this row as detached.
						this._DomainClusterDB.Entity = null;
						previousValue.GroupFunctionDBs.Remove(this);
					}
					this._DomainClusterDB.Entity = value;
					if ((value != null))
					{
						// Adds this row to the new parent's collection and copies the parent key.
						// Assigning a parent whose clusterName is "X" sets _clusterName to "X"
						// without raising clusterName events.
						value.GroupFunctionDBs.Add(this);
						this._clusterName = value.clusterName;
					}
					else
					{
						// With no parent, the foreign key field is reset to null even though the
						// column is declared NOT NULL.
						this._clusterName = default(string);
					}
					// Only the association name is reported here, although _clusterName may also
					// have changed.
					this.SendPropertyChanged("DomainClusterDB");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.StateTransitionDB")]
	public partial class StateTransitionDB : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		/// <summary>
		/// Database-generated identity key for the transition, 0 until inserted.
		/// </summary>
		private int _transitionID;
		
		private string _transitionName;
		
		/// <summary>
		/// startState and endState are plain strings; no association to StateDB is mapped in this
		/// class.
		/// </summary>
		private string _startState;
		
		private string _endState;
		
		private string _associatedEvent;
		
		private string _machineName;
		
		private int _policyID;
		
		private string _clusterName;
		
		private string _isMitigationPoint;
		
		private string _isMisusePoint;

        private string _isCallable;

        /// <summary>
        /// Holds the parent PolicyStatementDB row, matched on the pair policyID and clusterName.
        /// </summary>
        private EntityRef<PolicyStatementDB> _PolicyStatementDB;

        #region Extensibility Method Declarations

        partial void OnCreated();
        partial void OntransitionIDChanging(int value);
        partial void OntransitionIDChanged();
        partial void OntransitionNameChanging(string value);
        partial void OntransitionNameChanged();
        partial void OnstartStateChanging(string value);
        partial void OnstartStateChanged();
        partial void OnendStateChanging(string value);
        partial void OnendStateChanged();
        partial void OnassociatedEventChanging(string value);
        partial void OnassociatedEventChanged();
        partial void OnmachineNameChanging(string value);
        partial void OnmachineNameChanged();
        partial void OnpolicyIDChanging(int value);
        partial void OnpolicyIDChanged();
        partial void OnclusterNameChanging(string value);
        partial void OnclusterNameChanged();
        partial void OnisMitigationPointChanging(string value);
        partial void OnisMitigationPointChanged();
        partial void OnisMisusePointChanging(string value);
        partial void OnisMisusePointChanged();
        partial void OnisCallableChanging(string value);
        partial void OnisCallableChanged();
		#endregion

		public StateTransitionDB()
		{
			// Starts with an unassigned reference, so policyID and clusterName can be set directly
			// until a parent is attached.
			this._PolicyStatementDB = default(EntityRef<PolicyStatementDB>);
			OnCreated();
		}
		
		/// <summary>
		/// Same identity handling as StateDB.stateID: the value is produced on insert and synced
		/// back by AutoSync.OnInsert.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_transitionID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int transitionID
		{
			get
			{
				return this._transitionID;
			}
			set
			{
				if ((this._transitionID != value))
				{
					this.OntransitionIDChanging(value);
					this.SendPropertyChanging();
					this._transitionID = value;
					this.SendPropertyChanged("transitionID");
					this.OntransitionIDChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_transitionName", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string transitionName
		{
			get
			{
				return this._transitionName;
			}
			set
			{
				if ((this._transitionName != value))
				{
					this.OntransitionNameChanging(value);
					this.SendPropertyChanging();
					this._transitionName = value;
					this.SendPropertyChanged("transitionName");
					this.OntransitionNameChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_startState", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string startState
		{
			get
			{
				return this._startState;
			}
			set
			{
				if ((this._startState != value))
				{
					this.OnstartStateChanging(value);
					this.SendPropertyChanging();
					this._startState = value;
					this.SendPropertyChanged("startState");
					this.OnstartStateChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_endState", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string endState
		{
			get
			{
				return this._endState;
			}
			set
			{
				if ((this._endState != value))
				{
					this.OnendStateChanging(value);
					this.SendPropertyChanging();
					this._endState = value;
					this.SendPropertyChanged("endState");
					this.OnendStateChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_associatedEvent", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string associatedEvent
		{
			get
			{
				return this._associatedEvent;
			}
			set
			{
				if ((this._associatedEvent != value))
				{
					this.OnassociatedEventChanging(value);
					this.SendPropertyChanging();
					this._associatedEvent = value;
					this.SendPropertyChanged("associatedEvent");
					this.OnassociatedEventChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_machineName", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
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
					this.OnmachineNameChanging(value);
					this.SendPropertyChanging();
					this._machineName = value;
					this.SendPropertyChanged("machineName");
					this.OnmachineNameChanged();
				}
			}
		}
		
		/// <summary>
		/// policyID is the first half of the composite foreign key to PolicyStatementDB and is not
		/// part of this table's primary key.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_policyID", DbType="Int NOT NULL")]
		public int policyID
		{
			get
			{
				return this._policyID;
			}
			set
			{
				if ((this._policyID != value))
				{
					// Once a parent is loaded or assigned, both key halves are locked. policyID
					// and clusterName each throw here, so they change only through the
					// PolicyStatementDB property.
					if (this._PolicyStatementDB.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.OnpolicyIDChanging(value);
					this.SendPropertyChanging();
					this._policyID = value;
					this.SendPropertyChanged("policyID");
					this.OnpolicyIDChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_clusterName", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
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
					// The same lock as policyID, because clusterName is the second half of the
					// same foreign key.
					if (this._PolicyStatementDB.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.OnclusterNameChanging(value);
					this.SendPropertyChanging();
					this._clusterName = value;
					this.SendPropertyChanged("clusterName");
					this.OnclusterNameChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_isMitigationPoint", DbType="NVarChar(50)")]
		public string isMitigationPoint
		{
			get
			{
				return this._isMitigationPoint;
			}
			set
			{
				if ((this._isMitigationPoint != value))
				{
					this.OnisMitigationPointChanging(value);
					this.SendPropertyChanging();
					this._isMitigationPoint = value;
					this.SendPropertyChanged("isMitigationPoint");
					this.OnisMitigationPointChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_isMisusePoint", DbType="NVarChar(50)")]
		public string isMisusePoint
		{
			get
			{
				return this._isMisusePoint;
			}
			set
			{
				if ((this._isMisusePoint != value))
				{
					this.OnisMisusePointChanging(value);
					this.SendPropertyChanging();
					this._isMisusePoint = value;
					this.SendPropertyChanged("isMisusePoint");
					this.OnisMisusePointChanged();
				}
			}
		}

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_isCallable", DbType = "NVarChar(50)")]
        public string isCallable
        {
            get
            {
                return this._isCallable;
            }
            set
            {
                if ((this._isCallable != value))
                {
                    this.OnisCallableChanging(value);
                    this.SendPropertyChanging();
                    this._isCallable = value;
                    this.SendPropertyChanged("isCallable");
                    this.OnisCallableChanged();
                }
            }
        }

        /// <summary>
        /// ThisKey and OtherKey list the columns in the same order, so policyID pairs with policyID
        /// and clusterName pairs with clusterName.
        /// </summary>
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="PolicyStatementDB_StateTransitionDB", Storage="_PolicyStatementDB", ThisKey="policyID,clusterName", OtherKey="policyID,clusterName", IsForeignKey=true)]
		public PolicyStatementDB PolicyStatementDB
		{
			get
			{
				return this._PolicyStatementDB.Entity;
			}
			set
			{
				PolicyStatementDB previousValue = this._PolicyStatementDB.Entity;
				// As with GroupFunctionDB, the body also runs on a first assignment even when the
				// value matches, so an unloaded reference gets marked as assigned.
				if (((previousValue != value) 
							|| (this._PolicyStatementDB.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// The reference is cleared first, so any code run by the old parent's
						// StateTransitionDBs.Remove sees this row as already detached.
						this._PolicyStatementDB.Entity = null;
						previousValue.StateTransitionDBs.Remove(this);
					}
					this._PolicyStatementDB.Entity = value;
					if ((value != null))
					{
						value.StateTransitionDBs.Add(this);
						// Both key halves are copied from the new parent. A parent with policyID 7
						// and clusterName "C" leaves _policyID = 7 and _clusterName = "C", with no
						// policyID or clusterName events raised.
						this._policyID = value.policyID;
						this._clusterName = value.clusterName;
					}
					else
					{
						// Detaching resets the key to the default pair (0, null).
						this._policyID = default(int);
						this._clusterName = default(string);
					}
					this.SendPropertyChanged("PolicyStatementDB");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Same pattern as in the other classes: nothing happens without handlers, and the shared
		/// empty-name args are used.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		/// <summary>
		/// Raised with either a column name or "PolicyStatementDB". Listeners are not told when the
		/// key fields are rewritten through the association.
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
