#pragma warning disable 1591

namespace PMisuseAn
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.ComponentModel;
	using System;
	
	/// <summary>
	/// LINQ to SQL context of the MisuseAn database named by the MisuseAnConnectionString setting.
	/// </summary>
	[global::System.Data.Linq.Mapping.DatabaseAttribute(Name="MisuseAn")]
	public partial class MisuseAnDataContext : System.Data.Linq.DataContext
	{
		
		public MisuseAnDataContext() : 
				base(global::PMisuseAn.Properties.Settings.Default.MisuseAnConnectionString)
		{
		}
	}
	
	/// <summary>
	/// Project (domain cluster) row; every other table is linked to it on clusterName.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.DomainClusterDB")]
	public class DomainClusterDB : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private string _clusterName;
		
		private EntitySet<AttributeDB> _AttributeDBs;
		
		private EntitySet<GroupFunctionDB> _GroupFunctionDBs;
		
		private EntitySet<PolicyStatementDB> _PolicyStatementDBs;
		
		private EntitySet<StateMachineDB> _StateMachineDBs;
		
		public DomainClusterDB()
		{
			this._AttributeDBs = new EntitySet<AttributeDB>(new Action<AttributeDB>(this.attach_AttributeDBs), new Action<AttributeDB>(this.detach_AttributeDBs));
			this._GroupFunctionDBs = new EntitySet<GroupFunctionDB>(new Action<GroupFunctionDB>(this.attach_GroupFunctionDBs), new Action<GroupFunctionDB>(this.detach_GroupFunctionDBs));
			this._PolicyStatementDBs = new EntitySet<PolicyStatementDB>(new Action<PolicyStatementDB>(this.attach_PolicyStatementDBs), new Action<PolicyStatementDB>(this.detach_PolicyStatementDBs));
			this._StateMachineDBs = new EntitySet<StateMachineDB>(new Action<StateMachineDB>(this.attach_StateMachineDBs), new Action<StateMachineDB>(this.detach_StateMachineDBs));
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
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="DomainClusterDB_AttributeDB", Storage="_AttributeDBs", ThisKey="clusterName", OtherKey="clusterName")]
		public EntitySet<AttributeDB> AttributeDBs
		{
			get
			{
				return this._AttributeDBs;
			}
			set
			{
				this._AttributeDBs.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="DomainClusterDB_GroupFunctionDB", Storage="_GroupFunctionDBs", ThisKey="clusterName", OtherKey="clusterName")]
		public EntitySet<GroupFunctionDB> GroupFunctionDBs
		{
			get
			{
				return this._GroupFunctionDBs;
			}
			set
			{
				this._GroupFunctionDBs.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="DomainClusterDB_PolicyStatementDB", Storage="_PolicyStatementDBs", ThisKey="clusterName", OtherKey="clusterName")]
		public EntitySet<PolicyStatementDB> PolicyStatementDBs
		{
			get
			{
				return this._PolicyStatementDBs;
			}
			set
			{
				this._PolicyStatementDBs.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="DomainClusterDB_StateMachineDB", Storage="_StateMachineDBs", ThisKey="clusterName", OtherKey="clusterName")]
		public EntitySet<StateMachineDB> StateMachineDBs
		{
			get
			{
				return this._StateMachineDBs;
			}
			set
			{
				this._StateMachineDBs.Assign(value);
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
		
		private void attach_AttributeDBs(AttributeDB entity)
		{
			this.SendPropertyChanging();
			entity.DomainClusterDB = this;
		}
		
		private void detach_AttributeDBs(AttributeDB entity)
		{
			this.SendPropertyChanging();
			entity.DomainClusterDB = null;
		}
		
		private void attach_GroupFunctionDBs(GroupFunctionDB entity)
		{
			this.SendPropertyChanging();
			entity.DomainClusterDB = this;
		}
		
		private void detach_GroupFunctionDBs(GroupFunctionDB entity)
		{
			this.SendPropertyChanging();
			entity.DomainClusterDB = null;
		}
		
		private void attach_PolicyStatementDBs(PolicyStatementDB entity)
		{
			this.SendPropertyChanging();
			entity.DomainClusterDB = this;
		}
		
		private void detach_PolicyStatementDBs(PolicyStatementDB entity)
		{
			this.SendPropertyChanging();
			entity.DomainClusterDB = null;
		}
		
		private void attach_StateMachineDBs(StateMachineDB entity)
		{
			this.SendPropertyChanging();
			entity.DomainClusterDB = this;
		}
		
		private void detach_StateMachineDBs(StateMachineDB entity)
		{
			this.SendPropertyChanging();
			entity.DomainClusterDB = null;
		}
	}
	
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.ActorDB")]
	public class ActorDB : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private string _actorAttribute;
		
		private string _clusterName;
		
		private EntityRef<AttributeDB> _AttributeDB;
		
		public ActorDB()
		{
			this._AttributeDB = default(EntityRef<AttributeDB>);
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_actorAttribute", DbType="NVarChar(50) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
		public string actorAttribute
		{
			get
			{
				return this._actorAttribute;
			}
			set
			{
				if ((this._actorAttribute != value))
				{
					this.SendPropertyChanging();
					this._actorAttribute = value;
					this.SendPropertyChanged("actorAttribute");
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
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="AttributeDB_ActorDB", Storage="_AttributeDB", ThisKey="actorAttribute,clusterName", OtherKey="attributeName,clusterName", IsForeignKey=true)]
		public AttributeDB AttributeDB
		{
			get
			{
				return this._AttributeDB.Entity;
			}
			set
			{
				AttributeDB previousValue = this._AttributeDB.Entity;
				if (((previousValue != value) 
							|| (this._AttributeDB.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._AttributeDB.Entity = null;
						previousValue.ActorDBs.Remove(this);
					}
					this._AttributeDB.Entity = value;
					if ((value != null))
					{
						value.ActorDBs.Add(this);
						this._actorAttribute = value.attributeName;
						this._clusterName = value.clusterName;
					}
					else
					{
						this._actorAttribute = default(string);
						this._clusterName = default(string);
					}
					this.SendPropertyChanged("AttributeDB");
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
	
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.AttributeImpliedFromDB")]
	public class AttributeImpliedFromDB : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private string _attributeName;
		
		private string _impliedFrom;
		
		private string _clusterName;
		
		private EntityRef<AttributeDB> _AttributeDB;
		
		private EntityRef<AttributeDB> _AttributeDB1;
		
		public AttributeImpliedFromDB()
		{
			this._AttributeDB = default(EntityRef<AttributeDB>);
			this._AttributeDB1 = default(EntityRef<AttributeDB>);
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_attributeName", DbType="NVarChar(50) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
		public string attributeName
		{
			get
			{
				return this._attributeName;
			}
			set
			{
				if ((this._attributeName != value))
				{
					this.SendPropertyChanging();
					this._attributeName = value;
					this.SendPropertyChanged("attributeName");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_impliedFrom", DbType="NVarChar(50) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
		public string impliedFrom
		{
			get
			{
				return this._impliedFrom;
			}
			set
			{
				if ((this._impliedFrom != value))
				{
					this.SendPropertyChanging();
					this._impliedFrom = value;
					this.SendPropertyChanged("impliedFrom");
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
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="AttributeDB_AttributeImpliedFromDB", Storage="_AttributeDB", ThisKey="attributeName,clusterName", OtherKey="attributeName,clusterName", IsForeignKey=true)]
		public AttributeDB AttributeDB
		{
			get
			{
				return this._AttributeDB.Entity;
			}
			set
			{
				AttributeDB previousValue = this._AttributeDB.Entity;
				if (((previousValue != value) 
							|| (this._AttributeDB.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._AttributeDB.Entity = null;
						previousValue.AttributeImpliedFromDBs.Remove(this);
					}
					this._AttributeDB.Entity = value;
					if ((value != null))
					{
						value.AttributeImpliedFromDBs.Add(this);
						this._attributeName = value.attributeName;
						this._clusterName = value.clusterName;
					}
					else
					{
						this._attributeName = default(string);
						this._clusterName = default(string);
					}
					this.SendPropertyChanged("AttributeDB");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="AttributeDB_AttributeImpliedFromDB1", Storage="_AttributeDB1", ThisKey="impliedFrom,clusterName", OtherKey="attributeName,clusterName", IsForeignKey=true)]
		public AttributeDB AttributeDB1
		{
			get
			{
				return this._AttributeDB1.Entity;
			}
			set
			{
				AttributeDB previousValue = this._AttributeDB1.Entity;
				if (((previousValue != value) 
							|| (this._AttributeDB1.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._AttributeDB1.Entity = null;
						previousValue.AttributeImpliedFromDBs1.Remove(this);
					}
					this._AttributeDB1.Entity = value;
					if ((value != null))
					{
						value.AttributeImpliedFromDBs1.Add(this);
						this._impliedFrom = value.attributeName;
						this._clusterName = value.clusterName;
					}
					else
					{
						this._impliedFrom = default(string);
						this._clusterName = default(string);
					}
					this.SendPropertyChanged("AttributeDB1");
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
	
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.AttributeImpliedToDB")]
	public class AttributeImpliedToDB : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private string _attributeName;
		
		private string _impliedTo;
		
		private string _clusterName;
		
		private EntityRef<AttributeDB> _AttributeDB;
		
		private EntityRef<AttributeDB> _AttributeDB1;
		
		public AttributeImpliedToDB()
		{
			this._AttributeDB = default(EntityRef<AttributeDB>);
			this._AttributeDB1 = default(EntityRef<AttributeDB>);
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_attributeName", DbType="NVarChar(50) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
		public string attributeName
		{
			get
			{
				return this._attributeName;
			}
			set
			{
				if ((this._attributeName != value))
				{
					this.SendPropertyChanging();
					this._attributeName = value;
					this.SendPropertyChanged("attributeName");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_impliedTo", DbType="NVarChar(50) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
		public string impliedTo
		{
			get
			{
				return this._impliedTo;
			}
			set
			{
				if ((this._impliedTo != value))
				{
					this.SendPropertyChanging();
					this._impliedTo = value;
					this.SendPropertyChanged("impliedTo");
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
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="AttributeDB_AttributeImpliedToDB", Storage="_AttributeDB", ThisKey="attributeName,clusterName", OtherKey="attributeName,clusterName", IsForeignKey=true)]
		public AttributeDB AttributeDB
		{
			get
			{
				return this._AttributeDB.Entity;
			}
			set
			{
				AttributeDB previousValue = this._AttributeDB.Entity;
				if (((previousValue != value) 
							|| (this._AttributeDB.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._AttributeDB.Entity = null;
						previousValue.AttributeImpliedToDBs.Remove(this);
					}
					this._AttributeDB.Entity = value;
					if ((value != null))
					{
						value.AttributeImpliedToDBs.Add(this);
						this._attributeName = value.attributeName;
						this._clusterName = value.clusterName;
					}
					else
					{
						this._attributeName = default(string);
						this._clusterName = default(string);
					}
					this.SendPropertyChanged("AttributeDB");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="AttributeDB_AttributeImpliedToDB1", Storage="_AttributeDB1", ThisKey="impliedTo,clusterName", OtherKey="attributeName,clusterName", IsForeignKey=true)]
		public AttributeDB AttributeDB1
		{
			get
			{
				return this._AttributeDB1.Entity;
			}
			set
			{
				AttributeDB previousValue = this._AttributeDB1.Entity;
				if (((previousValue != value) 
							|| (this._AttributeDB1.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._AttributeDB1.Entity = null;
						previousValue.AttributeImpliedToDBs1.Remove(this);
					}
					this._AttributeDB1.Entity = value;
					if ((value != null))
					{
						value.AttributeImpliedToDBs1.Add(this);
						this._impliedTo = value.attributeName;
						this._clusterName = value.clusterName;
					}
					else
					{
						this._impliedTo = default(string);
						this._clusterName = default(string);
					}
					this.SendPropertyChanged("AttributeDB1");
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
	
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.AttributeSymmetryDB")]
	public class AttributeSymmetryDB : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private string _attributeName;
		
		private string _symmetry;
		
		private string _clusterName;
		
		private EntityRef<AttributeDB> _AttributeDB;
		
		private EntityRef<AttributeDB> _AttributeDB1;
		
		public AttributeSymmetryDB()
		{
			this._AttributeDB = default(EntityRef<AttributeDB>);
			this._AttributeDB1 = default(EntityRef<AttributeDB>);
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_attributeName", DbType="NVarChar(50) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
		public string attributeName
		{
			get
			{
				return this._attributeName;
			}
			set
			{
				if ((this._attributeName != value))
				{
					this.SendPropertyChanging();
					this._attributeName = value;
					this.SendPropertyChanged("attributeName");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_symmetry", DbType="NVarChar(50) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
		public string symmetry
		{
			get
			{
				return this._symmetry;
			}
			set
			{
				if ((this._symmetry != value))
				{
					this.SendPropertyChanging();
					this._symmetry = value;
					this.SendPropertyChanged("symmetry");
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
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="AttributeDB_AttributeSymmetryDB", Storage="_AttributeDB", ThisKey="attributeName,clusterName", OtherKey="attributeName,clusterName", IsForeignKey=true)]
		public AttributeDB AttributeDB
		{
			get
			{
				return this._AttributeDB.Entity;
			}
			set
			{
				AttributeDB previousValue = this._AttributeDB.Entity;
				if (((previousValue != value) 
							|| (this._AttributeDB.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._AttributeDB.Entity = null;
						previousValue.AttributeSymmetryDBs.Remove(this);
					}
					this._AttributeDB.Entity = value;
					if ((value != null))
					{
						value.AttributeSymmetryDBs.Add(this);
						this._attributeName = value.attributeName;
						this._clusterName = value.clusterName;
					}
					else
					{
						this._attributeName = default(string);
						this._clusterName = default(string);
					}
					this.SendPropertyChanged("AttributeDB");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="AttributeDB_AttributeSymmetryDB1", Storage="_AttributeDB1", ThisKey="symmetry,clusterName", OtherKey="attributeName,clusterName", IsForeignKey=true)]
		public AttributeDB AttributeDB1
		{
			get
			{
				return this._AttributeDB1.Entity;
			}
			set
			{
				AttributeDB previousValue = this._AttributeDB1.Entity;
				if (((previousValue != value) 
							|| (this._AttributeDB1.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._AttributeDB1.Entity = null;
						previousValue.AttributeSymmetryDBs1.Remove(this);
					}
					this._AttributeDB1.Entity = value;
					if ((value != null))
					{
						value.AttributeSymmetryDBs1.Add(this);
						this._symmetry = value.attributeName;
						this._clusterName = value.clusterName;
					}
					else
					{
						this._symmetry = default(string);
						this._clusterName = default(string);
					}
					this.SendPropertyChanged("AttributeDB1");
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
	
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.AttributeTypeOfDB")]
	public class AttributeTypeOfDB : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private string _childAttributeName;
		
		private string _parentAttributeName;
		
		private string _clusterName;
		
		private EntityRef<AttributeDB> _AttributeDB;
		
		private EntityRef<AttributeDB> _AttributeDB1;
		
		public AttributeTypeOfDB()
		{
			this._AttributeDB = default(EntityRef<AttributeDB>);
			this._AttributeDB1 = default(EntityRef<AttributeDB>);
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_childAttributeName", DbType="NVarChar(50) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
		public string childAttributeName
		{
			get
			{
				return this._childAttributeName;
			}
			set
			{
				if ((this._childAttributeName != value))
				{
					this.SendPropertyChanging();
					this._childAttributeName = value;
					this.SendPropertyChanged("childAttributeName");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_parentAttributeName", DbType="NVarChar(50) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
		public string parentAttributeName
		{
			get
			{
				return this._parentAttributeName;
			}
			set
			{
				if ((this._parentAttributeName != value))
				{
					this.SendPropertyChanging();
					this._parentAttributeName = value;
					this.SendPropertyChanged("parentAttributeName");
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
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="AttributeDB_AttributeTypeOfDB", Storage="_AttributeDB", ThisKey="childAttributeName,clusterName", OtherKey="attributeName,clusterName", IsForeignKey=true)]
		public AttributeDB AttributeDB
		{
			get
			{
				return this._AttributeDB.Entity;
			}
			set
			{
				AttributeDB previousValue = this._AttributeDB.Entity;
				if (((previousValue != value) 
							|| (this._AttributeDB.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._AttributeDB.Entity = null;
						previousValue.AttributeTypeOfDBs.Remove(this);
					}
					this._AttributeDB.Entity = value;
					if ((value != null))
					{
						value.AttributeTypeOfDBs.Add(this);
						this._childAttributeName = value.attributeName;
						this._clusterName = value.clusterName;
					}
					else
					{
						this._childAttributeName = default(string);
						this._clusterName = default(string);
					}
					this.SendPropertyChanged("AttributeDB");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="AttributeDB_AttributeTypeOfDB1", Storage="_AttributeDB1", ThisKey="parentAttributeName,clusterName", OtherKey="attributeName,clusterName", IsForeignKey=true)]
		public AttributeDB AttributeDB1
		{
			get
			{
				return this._AttributeDB1.Entity;
			}
			set
			{
				AttributeDB previousValue = this._AttributeDB1.Entity;
				if (((previousValue != value) 
							|| (this._AttributeDB1.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._AttributeDB1.Entity = null;
						previousValue.AttributeTypeOfDBs1.Remove(this);
					}
					this._AttributeDB1.Entity = value;
					if ((value != null))
					{
						value.AttributeTypeOfDBs1.Add(this);
						this._parentAttributeName = value.attributeName;
						this._clusterName = value.clusterName;
					}
					else
					{
						this._parentAttributeName = default(string);
						this._clusterName = default(string);
					}
					this.SendPropertyChanged("AttributeDB1");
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
	
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.ConstraintDB")]
	public class ConstraintDB : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private string _attributeName;
		
		private string _clusterName;
		
		private EntityRef<AttributeDB> _AttributeDB;
		
		public ConstraintDB()
		{
			this._AttributeDB = default(EntityRef<AttributeDB>);
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_attributeName", DbType="NVarChar(50) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
		public string attributeName
		{
			get
			{
				return this._attributeName;
			}
			set
			{
				if ((this._attributeName != value))
				{
					this.SendPropertyChanging();
					this._attributeName = value;
					this.SendPropertyChanged("attributeName");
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
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="AttributeDB_ConstraintDB", Storage="_AttributeDB", ThisKey="attributeName,clusterName", OtherKey="attributeName,clusterName", IsForeignKey=true)]
		public AttributeDB AttributeDB
		{
			get
			{
				return this._AttributeDB.Entity;
			}
			set
			{
				AttributeDB previousValue = this._AttributeDB.Entity;
				if (((previousValue != value) 
							|| (this._AttributeDB.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._AttributeDB.Entity = null;
						previousValue.ConstraintDBs.Remove(this);
					}
					this._AttributeDB.Entity = value;
					if ((value != null))
					{
						value.ConstraintDBs.Add(this);
						this._attributeName = value.attributeName;
						this._clusterName = value.clusterName;
					}
					else
					{
						this._attributeName = default(string);
						this._clusterName = default(string);
					}
					this.SendPropertyChanged("AttributeDB");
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
	
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.EventOperationalAttributeDB")]
	public class EventOperationalAttributeDB : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private string _operationalAttribute;
		
		private string _clusterName;
		
		private EntityRef<AttributeDB> _AttributeDB;
		
		public EventOperationalAttributeDB()
		{
			this._AttributeDB = default(EntityRef<AttributeDB>);
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_operationalAttribute", DbType="NVarChar(50) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
		public string operationalAttribute
		{
			get
			{
				return this._operationalAttribute;
			}
			set
			{
				if ((this._operationalAttribute != value))
				{
					this.SendPropertyChanging();
					this._operationalAttribute = value;
					this.SendPropertyChanged("operationalAttribute");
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
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="AttributeDB_EventOperationalAttributeDB", Storage="_AttributeDB", ThisKey="operationalAttribute,clusterName", OtherKey="attributeName,clusterName", IsForeignKey=true)]
		public AttributeDB AttributeDB
		{
			get
			{
				return this._AttributeDB.Entity;
			}
			set
			{
				AttributeDB previousValue = this._AttributeDB.Entity;
				if (((previousValue != value) 
							|| (this._AttributeDB.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._AttributeDB.Entity = null;
						previousValue.EventOperationalAttributeDBs.Remove(this);
					}
					this._AttributeDB.Entity = value;
					if ((value != null))
					{
						value.EventOperationalAttributeDBs.Add(this);
						this._operationalAttribute = value.attributeName;
						this._clusterName = value.clusterName;
					}
					else
					{
						this._operationalAttribute = default(string);
						this._clusterName = default(string);
					}
					this.SendPropertyChanged("AttributeDB");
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
	
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.EventDB")]
	public class EventDB : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private string _machineName;
		
		private string _clusterName;
		
		private EntityRef<StateMachineDB> _StateMachineDB;
		
		public EventDB()
		{
			this._StateMachineDB = default(EntityRef<StateMachineDB>);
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
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="StateMachineDB_EventDB", Storage="_StateMachineDB", ThisKey="machineName,clusterName", OtherKey="machineName,clusterName", IsForeignKey=true)]
		public StateMachineDB StateMachineDB
		{
			get
			{
				return this._StateMachineDB.Entity;
			}
			set
			{
				StateMachineDB previousValue = this._StateMachineDB.Entity;
				if (((previousValue != value) 
							|| (this._StateMachineDB.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._StateMachineDB.Entity = null;
						previousValue.EventDBs.Remove(this);
					}
					this._StateMachineDB.Entity = value;
					if ((value != null))
					{
						value.EventDBs.Add(this);
						this._machineName = value.machineName;
						this._clusterName = value.clusterName;
					}
					else
					{
						this._machineName = default(string);
						this._clusterName = default(string);
					}
					this.SendPropertyChanged("StateMachineDB");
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
	
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.TransitionMitigationReferenceDB")]
	public class TransitionMitigationReferenceDB : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private string _transitionName;
		
		private string _machineName;
		
		private string _clusterName;
		
		public TransitionMitigationReferenceDB()
		{
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_transitionName", DbType="NVarChar(50) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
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
					this.SendPropertyChanging();
					this._transitionName = value;
					this.SendPropertyChanged("transitionName");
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
}
#pragma warning restore 1591
