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

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.AttributeDB")]
	public class AttributeDB : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private string _attributeName;

		private string _clusterName;

		private string _attributeLiteralType;

		private string _personallyIdentifiable;

		private string _category;

		private string _description;

		private string _attributeValue;

		private EntitySet<ActorDB> _ActorDBs;

		private EntitySet<AttributeImpliedFromDB> _AttributeImpliedFromDBs;

		private EntitySet<AttributeImpliedFromDB> _AttributeImpliedFromDBs1;

		private EntitySet<AttributeImpliedToDB> _AttributeImpliedToDBs;

		private EntitySet<AttributeImpliedToDB> _AttributeImpliedToDBs1;

		private EntitySet<AttributeSymmetryDB> _AttributeSymmetryDBs;

		private EntitySet<AttributeSymmetryDB> _AttributeSymmetryDBs1;

		private EntitySet<AttributeTypeOfDB> _AttributeTypeOfDBs;

		private EntitySet<AttributeTypeOfDB> _AttributeTypeOfDBs1;

		private EntitySet<ConstraintDB> _ConstraintDBs;

		private EntitySet<EventOperationalAttributeDB> _EventOperationalAttributeDBs;

		private EntityRef<DomainClusterDB> _DomainClusterDB;

		public AttributeDB()
		{
			this._ActorDBs = new EntitySet<ActorDB>(new Action<ActorDB>(this.attach_ActorDBs), new Action<ActorDB>(this.detach_ActorDBs));
			this._AttributeImpliedFromDBs = new EntitySet<AttributeImpliedFromDB>(new Action<AttributeImpliedFromDB>(this.attach_AttributeImpliedFromDBs), new Action<AttributeImpliedFromDB>(this.detach_AttributeImpliedFromDBs));
			this._AttributeImpliedFromDBs1 = new EntitySet<AttributeImpliedFromDB>(new Action<AttributeImpliedFromDB>(this.attach_AttributeImpliedFromDBs1), new Action<AttributeImpliedFromDB>(this.detach_AttributeImpliedFromDBs1));
			this._AttributeImpliedToDBs = new EntitySet<AttributeImpliedToDB>(new Action<AttributeImpliedToDB>(this.attach_AttributeImpliedToDBs), new Action<AttributeImpliedToDB>(this.detach_AttributeImpliedToDBs));
			this._AttributeImpliedToDBs1 = new EntitySet<AttributeImpliedToDB>(new Action<AttributeImpliedToDB>(this.attach_AttributeImpliedToDBs1), new Action<AttributeImpliedToDB>(this.detach_AttributeImpliedToDBs1));
			this._AttributeSymmetryDBs = new EntitySet<AttributeSymmetryDB>(new Action<AttributeSymmetryDB>(this.attach_AttributeSymmetryDBs), new Action<AttributeSymmetryDB>(this.detach_AttributeSymmetryDBs));
			this._AttributeSymmetryDBs1 = new EntitySet<AttributeSymmetryDB>(new Action<AttributeSymmetryDB>(this.attach_AttributeSymmetryDBs1), new Action<AttributeSymmetryDB>(this.detach_AttributeSymmetryDBs1));
			this._AttributeTypeOfDBs = new EntitySet<AttributeTypeOfDB>(new Action<AttributeTypeOfDB>(this.attach_AttributeTypeOfDBs), new Action<AttributeTypeOfDB>(this.detach_AttributeTypeOfDBs));
			this._AttributeTypeOfDBs1 = new EntitySet<AttributeTypeOfDB>(new Action<AttributeTypeOfDB>(this.attach_AttributeTypeOfDBs1), new Action<AttributeTypeOfDB>(this.detach_AttributeTypeOfDBs1));
			this._ConstraintDBs = new EntitySet<ConstraintDB>(new Action<ConstraintDB>(this.attach_ConstraintDBs), new Action<ConstraintDB>(this.detach_ConstraintDBs));
			this._EventOperationalAttributeDBs = new EntitySet<EventOperationalAttributeDB>(new Action<EventOperationalAttributeDB>(this.attach_EventOperationalAttributeDBs), new Action<EventOperationalAttributeDB>(this.detach_EventOperationalAttributeDBs));
			this._DomainClusterDB = default(EntityRef<DomainClusterDB>);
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_attributeLiteralType", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string attributeLiteralType
		{
			get
			{
				return this._attributeLiteralType;
			}
			set
			{
				if ((this._attributeLiteralType != value))
				{
					this.SendPropertyChanging();
					this._attributeLiteralType = value;
					this.SendPropertyChanged("attributeLiteralType");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_personallyIdentifiable", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string personallyIdentifiable
		{
			get
			{
				return this._personallyIdentifiable;
			}
			set
			{
				if ((this._personallyIdentifiable != value))
				{
					this.SendPropertyChanging();
					this._personallyIdentifiable = value;
					this.SendPropertyChanged("personallyIdentifiable");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_category", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string category
		{
			get
			{
				return this._category;
			}
			set
			{
				if ((this._category != value))
				{
					this.SendPropertyChanging();
					this._category = value;
					this.SendPropertyChanged("category");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_description", DbType="NVarChar(MAX)")]
		public string description
		{
			get
			{
				return this._description;
			}
			set
			{
				if ((this._description != value))
				{
					this.SendPropertyChanging();
					this._description = value;
					this.SendPropertyChanged("description");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_attributeValue", DbType="NVarChar(50)")]
		public string attributeValue
		{
			get
			{
				return this._attributeValue;
			}
			set
			{
				if ((this._attributeValue != value))
				{
					this.SendPropertyChanging();
					this._attributeValue = value;
					this.SendPropertyChanged("attributeValue");
				}
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="AttributeDB_ActorDB", Storage="_ActorDBs", ThisKey="attributeName,clusterName", OtherKey="actorAttribute,clusterName")]
		public EntitySet<ActorDB> ActorDBs
		{
			get
			{
				return this._ActorDBs;
			}
			set
			{
				this._ActorDBs.Assign(value);
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="AttributeDB_AttributeImpliedFromDB", Storage="_AttributeImpliedFromDBs", ThisKey="attributeName,clusterName", OtherKey="attributeName,clusterName")]
		public EntitySet<AttributeImpliedFromDB> AttributeImpliedFromDBs
		{
			get
			{
				return this._AttributeImpliedFromDBs;
			}
			set
			{
				this._AttributeImpliedFromDBs.Assign(value);
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="AttributeDB_AttributeImpliedFromDB1", Storage="_AttributeImpliedFromDBs1", ThisKey="attributeName,clusterName", OtherKey="impliedFrom,clusterName")]
		public EntitySet<AttributeImpliedFromDB> AttributeImpliedFromDBs1
		{
			get
			{
				return this._AttributeImpliedFromDBs1;
			}
			set
			{
				this._AttributeImpliedFromDBs1.Assign(value);
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="AttributeDB_AttributeImpliedToDB", Storage="_AttributeImpliedToDBs", ThisKey="attributeName,clusterName", OtherKey="attributeName,clusterName")]
		public EntitySet<AttributeImpliedToDB> AttributeImpliedToDBs
		{
			get
			{
				return this._AttributeImpliedToDBs;
			}
			set
			{
				this._AttributeImpliedToDBs.Assign(value);
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="AttributeDB_AttributeImpliedToDB1", Storage="_AttributeImpliedToDBs1", ThisKey="attributeName,clusterName", OtherKey="impliedTo,clusterName")]
		public EntitySet<AttributeImpliedToDB> AttributeImpliedToDBs1
		{
			get
			{
				return this._AttributeImpliedToDBs1;
			}
			set
			{
				this._AttributeImpliedToDBs1.Assign(value);
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="AttributeDB_AttributeSymmetryDB", Storage="_AttributeSymmetryDBs", ThisKey="attributeName,clusterName", OtherKey="attributeName,clusterName")]
		public EntitySet<AttributeSymmetryDB> AttributeSymmetryDBs
		{
			get
			{
				return this._AttributeSymmetryDBs;
			}
			set
			{
				this._AttributeSymmetryDBs.Assign(value);
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="AttributeDB_AttributeSymmetryDB1", Storage="_AttributeSymmetryDBs1", ThisKey="attributeName,clusterName", OtherKey="symmetry,clusterName")]
		public EntitySet<AttributeSymmetryDB> AttributeSymmetryDBs1
		{
			get
			{
				return this._AttributeSymmetryDBs1;
			}
			set
			{
				this._AttributeSymmetryDBs1.Assign(value);
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="AttributeDB_AttributeTypeOfDB", Storage="_AttributeTypeOfDBs", ThisKey="attributeName,clusterName", OtherKey="childAttributeName,clusterName")]
		public EntitySet<AttributeTypeOfDB> AttributeTypeOfDBs
		{
			get
			{
				return this._AttributeTypeOfDBs;
			}
			set
			{
				this._AttributeTypeOfDBs.Assign(value);
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="AttributeDB_AttributeTypeOfDB1", Storage="_AttributeTypeOfDBs1", ThisKey="attributeName,clusterName", OtherKey="parentAttributeName,clusterName")]
		public EntitySet<AttributeTypeOfDB> AttributeTypeOfDBs1
		{
			get
			{
				return this._AttributeTypeOfDBs1;
			}
			set
			{
				this._AttributeTypeOfDBs1.Assign(value);
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="AttributeDB_ConstraintDB", Storage="_ConstraintDBs", ThisKey="attributeName,clusterName", OtherKey="attributeName,clusterName")]
		public EntitySet<ConstraintDB> ConstraintDBs
		{
			get
			{
				return this._ConstraintDBs;
			}
			set
			{
				this._ConstraintDBs.Assign(value);
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="AttributeDB_EventOperationalAttributeDB", Storage="_EventOperationalAttributeDBs", ThisKey="attributeName,clusterName", OtherKey="operationalAttribute,clusterName")]
		public EntitySet<EventOperationalAttributeDB> EventOperationalAttributeDBs
		{
			get
			{
				return this._EventOperationalAttributeDBs;
			}
			set
			{
				this._EventOperationalAttributeDBs.Assign(value);
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="DomainClusterDB_AttributeDB", Storage="_DomainClusterDB", ThisKey="clusterName", OtherKey="clusterName", IsForeignKey=true)]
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
						previousValue.AttributeDBs.Remove(this);
					}
					this._DomainClusterDB.Entity = value;
					if ((value != null))
					{
						value.AttributeDBs.Add(this);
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

		private void attach_ActorDBs(ActorDB entity)
		{
			this.SendPropertyChanging();
			entity.AttributeDB = this;
		}

		private void detach_ActorDBs(ActorDB entity)
		{
			this.SendPropertyChanging();
			entity.AttributeDB = null;
		}

		private void attach_AttributeImpliedFromDBs(AttributeImpliedFromDB entity)
		{
			this.SendPropertyChanging();
			entity.AttributeDB = this;
		}

		private void detach_AttributeImpliedFromDBs(AttributeImpliedFromDB entity)
		{
			this.SendPropertyChanging();
			entity.AttributeDB = null;
		}

		private void attach_AttributeImpliedFromDBs1(AttributeImpliedFromDB entity)
		{
			this.SendPropertyChanging();
			entity.AttributeDB1 = this;
		}

		private void detach_AttributeImpliedFromDBs1(AttributeImpliedFromDB entity)
		{
			this.SendPropertyChanging();
			entity.AttributeDB1 = null;
		}

		private void attach_AttributeImpliedToDBs(AttributeImpliedToDB entity)
		{
			this.SendPropertyChanging();
			entity.AttributeDB = this;
		}

		private void detach_AttributeImpliedToDBs(AttributeImpliedToDB entity)
		{
			this.SendPropertyChanging();
			entity.AttributeDB = null;
		}

		private void attach_AttributeImpliedToDBs1(AttributeImpliedToDB entity)
		{
			this.SendPropertyChanging();
			entity.AttributeDB1 = this;
		}

		private void detach_AttributeImpliedToDBs1(AttributeImpliedToDB entity)
		{
			this.SendPropertyChanging();
			entity.AttributeDB1 = null;
		}

		private void attach_AttributeSymmetryDBs(AttributeSymmetryDB entity)
		{
			this.SendPropertyChanging();
			entity.AttributeDB = this;
		}

		private void detach_AttributeSymmetryDBs(AttributeSymmetryDB entity)
		{
			this.SendPropertyChanging();
			entity.AttributeDB = null;
		}

		private void attach_AttributeSymmetryDBs1(AttributeSymmetryDB entity)
		{
			this.SendPropertyChanging();
			entity.AttributeDB1 = this;
		}

		private void detach_AttributeSymmetryDBs1(AttributeSymmetryDB entity)
		{
			this.SendPropertyChanging();
			entity.AttributeDB1 = null;
		}

		private void attach_AttributeTypeOfDBs(AttributeTypeOfDB entity)
		{
			this.SendPropertyChanging();
			entity.AttributeDB = this;
		}

		private void detach_AttributeTypeOfDBs(AttributeTypeOfDB entity)
		{
			this.SendPropertyChanging();
			entity.AttributeDB = null;
		}

		private void attach_AttributeTypeOfDBs1(AttributeTypeOfDB entity)
		{
			this.SendPropertyChanging();
			entity.AttributeDB1 = this;
		}

		private void detach_AttributeTypeOfDBs1(AttributeTypeOfDB entity)
		{
			this.SendPropertyChanging();
			entity.AttributeDB1 = null;
		}

		private void attach_ConstraintDBs(ConstraintDB entity)
		{
			this.SendPropertyChanging();
			entity.AttributeDB = this;
		}

		private void detach_ConstraintDBs(ConstraintDB entity)
		{
			this.SendPropertyChanging();
			entity.AttributeDB = null;
		}

		private void attach_EventOperationalAttributeDBs(EventOperationalAttributeDB entity)
		{
			this.SendPropertyChanging();
			entity.AttributeDB = this;
		}

		private void detach_EventOperationalAttributeDBs(EventOperationalAttributeDB entity)
		{
			this.SendPropertyChanging();
			entity.AttributeDB = null;
		}
	}

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.PolicyFunctionDB")]
	public class PolicyFunctionDB : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private string _clusterName;

		private string _functionName;

		public PolicyFunctionDB()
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
					this.SendPropertyChanging();
					this._functionName = value;
					this.SendPropertyChanged("functionName");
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
