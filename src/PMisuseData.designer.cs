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

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.StateMachineStartStateDB")]
	public class StateMachineStartStateDB : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private string _startState;
		
		private string _machineName;
		
		private string _clusterName;
		
		[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.StyleCop.CSharp.NamingRules", "*", Justification="Generated code.")]
		public StateMachineStartStateDB()
		{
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
					this.SendPropertyChanging();
					this._startState = value;
					this.SendPropertyChanged("startState");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_machineName", DbType="NVarChar(50) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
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
					this.SendPropertyChanging();
					this._clusterName = value;
					this.SendPropertyChanged("clusterName");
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

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.StateMitigationReferenceDB")]
	public class StateMitigationReferenceDB : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _mitigationReferenceID;
		
		private string _stateName;
		
		private string _clusterName;
		
		private string _machineName;
		
		private System.Nullable<int> _referencedTransitionID;
		
		private System.Nullable<int> _referencedStateID;
		
		private System.Nullable<int> _referencedActionID;
		
		private System.Nullable<int> _sequenceIndex;
		
		[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.StyleCop.CSharp.NamingRules", "*", Justification="Generated code.")]
		public StateMitigationReferenceDB()
		{
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_mitigationReferenceID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_stateName", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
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
					this.SendPropertyChanging();
					this._clusterName = value;
					this.SendPropertyChanged("clusterName");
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
					this.SendPropertyChanging();
					this._machineName = value;
					this.SendPropertyChanged("machineName");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_referencedTransitionID", DbType="Int")]
		public System.Nullable<int> referencedTransitionID
		{
			get
			{
				return this._referencedTransitionID;
			}
			set
			{
				if ((this._referencedTransitionID != value))
				{
					this.SendPropertyChanging();
					this._referencedTransitionID = value;
					this.SendPropertyChanged("referencedTransitionID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_referencedStateID", DbType="Int")]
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_referencedActionID", DbType="Int")]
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_sequenceIndex", DbType="Int")]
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

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.GroupAgentDB")]
	public class GroupAgentDB : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _agentID;
		
		private string _agentName;
		
		private string _clusterName;
		
		private string _groupName;
		
		private string _machineName;
		
		private string _actorType;
		
		[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.StyleCop.CSharp.NamingRules", "*", Justification="Generated code.")]
		public GroupAgentDB()
		{
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_agentID", AutoSync=AutoSync.Always, DbType="Int NOT NULL IDENTITY", IsDbGenerated=true)]
		public int agentID
		{
			get
			{
				return this._agentID;
			}
			set
			{
				if ((this._agentID != value))
				{
					this.SendPropertyChanging();
					this._agentID = value;
					this.SendPropertyChanged("agentID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_agentName", DbType="NVarChar(50) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
		public string agentName
		{
			get
			{
				return this._agentName;
			}
			set
			{
				if ((this._agentName != value))
				{
					this.SendPropertyChanging();
					this._agentName = value;
					this.SendPropertyChanged("agentName");
				}
			}
		}
		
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
					this.SendPropertyChanging();
					this._clusterName = value;
					this.SendPropertyChanged("clusterName");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_groupName", DbType="NVarChar(50) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
		public string groupName
		{
			get
			{
				return this._groupName;
			}
			set
			{
				if ((this._groupName != value))
				{
					this.SendPropertyChanging();
					this._groupName = value;
					this.SendPropertyChanged("groupName");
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
					this.SendPropertyChanging();
					this._machineName = value;
					this.SendPropertyChanged("machineName");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_actorType", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string actorType
		{
			get
			{
				return this._actorType;
			}
			set
			{
				if ((this._actorType != value))
				{
					this.SendPropertyChanging();
					this._actorType = value;
					this.SendPropertyChanged("actorType");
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

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.PolicyStatementDB")]
	public class PolicyStatementDB : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _policyID;
		
		private string _clusterName;
		
		private string _policyStatement;
		
		private string _transmissionPrinciple;
		
		private EntitySet<StateTransitionDB> _StateTransitionDBs;
		
		private EntityRef<DomainClusterDB> _DomainClusterDB;
		
		[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.StyleCop.CSharp.NamingRules", "*", Justification="Generated code.")]
		public PolicyStatementDB()
		{
			this._StateTransitionDBs = new EntitySet<StateTransitionDB>(new Action<StateTransitionDB>(this.attach_StateTransitionDBs), new Action<StateTransitionDB>(this.detach_StateTransitionDBs));
			this._DomainClusterDB = default(EntityRef<DomainClusterDB>);
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_policyID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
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
					this.SendPropertyChanging();
					this._policyID = value;
					this.SendPropertyChanged("policyID");
				}
			}
		}
		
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
					if (this._DomainClusterDB.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._clusterName = value;
					this.SendPropertyChanged("clusterName");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_policyStatement", DbType="NVarChar(MAX) NOT NULL", CanBeNull=false)]
		public string policyStatement
		{
			get
			{
				return this._policyStatement;
			}
			set
			{
				if ((this._policyStatement != value))
				{
					this.SendPropertyChanging();
					this._policyStatement = value;
					this.SendPropertyChanged("policyStatement");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_transmissionPrinciple", DbType="NVarChar(50)")]
		public string transmissionPrinciple
		{
			get
			{
				return this._transmissionPrinciple;
			}
			set
			{
				if ((this._transmissionPrinciple != value))
				{
					this.SendPropertyChanging();
					this._transmissionPrinciple = value;
					this.SendPropertyChanged("transmissionPrinciple");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="PolicyStatementDB_StateTransitionDB", Storage="_StateTransitionDBs", ThisKey="policyID,clusterName", OtherKey="policyID,clusterName")]
		public EntitySet<StateTransitionDB> StateTransitionDBs
		{
			get
			{
				return this._StateTransitionDBs;
			}
			set
			{
				this._StateTransitionDBs.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="DomainClusterDB_PolicyStatementDB", Storage="_DomainClusterDB", ThisKey="clusterName", OtherKey="clusterName", IsForeignKey=true)]
		public DomainClusterDB DomainClusterDB
		{
			get
			{
				return this._DomainClusterDB.Entity;
			}
			set
			{
				DomainClusterDB previousValue = this._DomainClusterDB.Entity;
				if (((previousValue != value) 
							|| (this._DomainClusterDB.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._DomainClusterDB.Entity = null;
						previousValue.PolicyStatementDBs.Remove(this);
					}
					this._DomainClusterDB.Entity = value;
					if ((value != null))
					{
						value.PolicyStatementDBs.Add(this);
						this._clusterName = value.clusterName;
					}
					else
					{
						this._clusterName = default(string);
					}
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
		
		private void attach_StateTransitionDBs(StateTransitionDB entity)
		{
			this.SendPropertyChanging();
			entity.PolicyStatementDB = this;
		}
		
		private void detach_StateTransitionDBs(StateTransitionDB entity)
		{
			this.SendPropertyChanging();
			entity.PolicyStatementDB = null;
		}
	}

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.ActorRoleDB")]
	public class ActorRoleDB : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private string _clusterName;
		
		private string _actorName;
		
		private string _roleName;
		
		[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.StyleCop.CSharp.NamingRules", "*", Justification="Generated code.")]
		public ActorRoleDB()
		{
		}
		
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
					this.SendPropertyChanging();
					this._clusterName = value;
					this.SendPropertyChanged("clusterName");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_actorName", DbType="NVarChar(50) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
		public string actorName
		{
			get
			{
				return this._actorName;
			}
			set
			{
				if ((this._actorName != value))
				{
					this.SendPropertyChanging();
					this._actorName = value;
					this.SendPropertyChanged("actorName");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_roleName", DbType="NVarChar(50) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
		public string roleName
		{
			get
			{
				return this._roleName;
			}
			set
			{
				if ((this._roleName != value))
				{
					this.SendPropertyChanging();
					this._roleName = value;
					this.SendPropertyChanged("roleName");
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
}
#pragma warning restore 1591
