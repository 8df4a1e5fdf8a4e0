#pragma warning disable 1591

namespace PMisuseAn
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.ThreatAdaptationActionDescDB")]
	public class ThreatAdaptationActionDescDB : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _id;

		private int _timeLine;

		private string _threatMessageTransition;

		private string _violatingPolicyStatement;

		private string _violatingContext;

		private string _rationale;

		private string _sensitivityLevel;

		private string _sensitivityLevelConstant;

		private string _sensitivityLevelUtilitys;

		private string _obfuscationLevel;

		private string _obfuscationLevelConstant;

		private string _obfuscationLevelUtilitys;

		private string _individualExpectedUtility;

		private string _individualAdaptationAction;

		private string _aggregateAdaptationAction;

		public ThreatAdaptationActionDescDB()
		{
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_id", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int id
		{
			get
			{
				return this._id;
			}
			set
			{
				if ((this._id != value))
				{
					this.SendPropertyChanging();
					this._id = value;
					this.SendPropertyChanged("id");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_timeLine", DbType="Int NOT NULL")]
		public int timeLine
		{
			get
			{
				return this._timeLine;
			}
			set
			{
				if ((this._timeLine != value))
				{
					this.SendPropertyChanging();
					this._timeLine = value;
					this.SendPropertyChanged("timeLine");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_threatMessageTransition", DbType="NVarChar(MAX) NOT NULL", CanBeNull=false)]
		public string threatMessageTransition
		{
			get
			{
				return this._threatMessageTransition;
			}
			set
			{
				if ((this._threatMessageTransition != value))
				{
					this.SendPropertyChanging();
					this._threatMessageTransition = value;
					this.SendPropertyChanged("threatMessageTransition");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_violatingPolicyStatement", DbType="NVarChar(MAX) NOT NULL", CanBeNull=false)]
		public string violatingPolicyStatement
		{
			get
			{
				return this._violatingPolicyStatement;
			}
			set
			{
				if ((this._violatingPolicyStatement != value))
				{
					this.SendPropertyChanging();
					this._violatingPolicyStatement = value;
					this.SendPropertyChanged("violatingPolicyStatement");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_violatingContext", DbType="NVarChar(MAX) NOT NULL", CanBeNull=false)]
		public string violatingContext
		{
			get
			{
				return this._violatingContext;
			}
			set
			{
				if ((this._violatingContext != value))
				{
					this.SendPropertyChanging();
					this._violatingContext = value;
					this.SendPropertyChanged("violatingContext");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_rationale", DbType="NVarChar(MAX) NOT NULL", CanBeNull=false)]
		public string rationale
		{
			get
			{
				return this._rationale;
			}
			set
			{
				if ((this._rationale != value))
				{
					this.SendPropertyChanging();
					this._rationale = value;
					this.SendPropertyChanged("rationale");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_sensitivityLevel", DbType="NVarChar(MAX) NOT NULL", CanBeNull=false)]
		public string sensitivityLevel
		{
			get
			{
				return this._sensitivityLevel;
			}
			set
			{
				if ((this._sensitivityLevel != value))
				{
					this.SendPropertyChanging();
					this._sensitivityLevel = value;
					this.SendPropertyChanged("sensitivityLevel");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_sensitivityLevelConstant", DbType="NVarChar(MAX) NOT NULL", CanBeNull=false)]
		public string sensitivityLevelConstant
		{
			get
			{
				return this._sensitivityLevelConstant;
			}
			set
			{
				if ((this._sensitivityLevelConstant != value))
				{
					this.SendPropertyChanging();
					this._sensitivityLevelConstant = value;
					this.SendPropertyChanged("sensitivityLevelConstant");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_sensitivityLevelUtilitys", DbType="NVarChar(MAX) NOT NULL", CanBeNull=false)]
		public string sensitivityLevelUtilitys
		{
			get
			{
				return this._sensitivityLevelUtilitys;
			}
			set
			{
				if ((this._sensitivityLevelUtilitys != value))
				{
					this.SendPropertyChanging();
					this._sensitivityLevelUtilitys = value;
					this.SendPropertyChanged("sensitivityLevelUtilitys");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_obfuscationLevel", DbType="NVarChar(MAX) NOT NULL", CanBeNull=false)]
		public string obfuscationLevel
		{
			get
			{
				return this._obfuscationLevel;
			}
			set
			{
				if ((this._obfuscationLevel != value))
				{
					this.SendPropertyChanging();
					this._obfuscationLevel = value;
					this.SendPropertyChanged("obfuscationLevel");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_obfuscationLevelConstant", DbType="NVarChar(MAX) NOT NULL", CanBeNull=false)]
		public string obfuscationLevelConstant
		{
			get
			{
				return this._obfuscationLevelConstant;
			}
			set
			{
				if ((this._obfuscationLevelConstant != value))
				{
					this.SendPropertyChanging();
					this._obfuscationLevelConstant = value;
					this.SendPropertyChanged("obfuscationLevelConstant");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_obfuscationLevelUtilitys", DbType="NVarChar(MAX) NOT NULL", CanBeNull=false)]
		public string obfuscationLevelUtilitys
		{
			get
			{
				return this._obfuscationLevelUtilitys;
			}
			set
			{
				if ((this._obfuscationLevelUtilitys != value))
				{
					this.SendPropertyChanging();
					this._obfuscationLevelUtilitys = value;
					this.SendPropertyChanged("obfuscationLevelUtilitys");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_individualExpectedUtility", DbType="NVarChar(MAX) NOT NULL", CanBeNull=false)]
		public string individualExpectedUtility
		{
			get
			{
				return this._individualExpectedUtility;
			}
			set
			{
				if ((this._individualExpectedUtility != value))
				{
					this.SendPropertyChanging();
					this._individualExpectedUtility = value;
					this.SendPropertyChanged("individualExpectedUtility");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_individualAdaptationAction", DbType="NVarChar(MAX) NOT NULL", CanBeNull=false)]
		public string individualAdaptationAction
		{
			get
			{
				return this._individualAdaptationAction;
			}
			set
			{
				if ((this._individualAdaptationAction != value))
				{
					this.SendPropertyChanging();
					this._individualAdaptationAction = value;
					this.SendPropertyChanged("individualAdaptationAction");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_aggregateAdaptationAction", DbType="NVarChar(MAX) NOT NULL", CanBeNull=false)]
		public string aggregateAdaptationAction
		{
			get
			{
				return this._aggregateAdaptationAction;
			}
			set
			{
				if ((this._aggregateAdaptationAction != value))
				{
					this.SendPropertyChanging();
					this._aggregateAdaptationAction = value;
					this.SendPropertyChanged("aggregateAdaptationAction");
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
