/*
 * Maps one row of the dbo.StateActionDB table to an object for LINQ to SQL, with one property per
 * column and actionID as the database-generated primary key. Each property setter runs the same
 * sequence: it returns early if the new value equals the stored one, then raises PropertyChanging,
 * stores the field, and raises PropertyChanged with the property's name. The two protected Send
 * methods at the end are where both events are raised, so listeners see only assignments that
 * actually alter a value.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq.Expressions;

namespace PMisuseAn
{
	[Table(Name = "dbo.StateActionDB")]
	public class StateActionDB : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// One shared args instance with an empty property name is reused for every
		/// PropertyChanging event, so no allocation happens per assignment, but handlers learn only
		/// that some column is about to change, not which one.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private string _name;
		
		private string _stateName;
		
		private string _machineName;
		
		private string _clusterName;
		
		private string _description;
		
		private string _isMitigationPoint;
		
		private string _isMisusePoint;
		
		private int _actionID;

        public StateActionDB()
        {
        }

		[Column(Storage="_name", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string name
		{
			get
			{
				return this._name;
			}
			set
			{
				// Assigning a value equal to the stored one raises neither event; string !=
				// compares contents, so null equals only null.
				if ((this._name != value))
				{
					// Raised before the field is overwritten so a tracking DataContext can capture
					// the old value first; the setters below keep this same order.
					this.SendPropertyChanging();
					this._name = value;
					this.SendPropertyChanged("name");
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
		
		[Column(Storage="_machineName", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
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
		
		[Column(Storage="_description", DbType="NVarChar(MAX)")]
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

		/// <summary>
		/// Mapped as a nullable NVarChar(50) text column rather than a boolean, so this property
		/// accepts null or any string.
		/// </summary>
		[Column(Storage = "_isMitigationPoint", DbType = "NVarChar(50)")]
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
                    this.SendPropertyChanging();
                    this._isMitigationPoint = value;
                    this.SendPropertyChanged("isMitigationPoint");
                }
            }
        }
		
		[Column(Storage="_isMisusePoint", DbType="NVarChar(50)")]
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
                    this.SendPropertyChanging();
                    this._isMisusePoint = value;
                    this.SendPropertyChanged("isMisusePoint");
                }
            }
        }

        /// <summary>
        /// Identity primary key: the database assigns it on insert and AutoSync.OnInsert copies it
        /// back here after SubmitChanges inserts the row; until then it holds the int default of 0.
        /// </summary>
        [Column(Storage="_actionID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int actionID
		{
			get
			{
				return this._actionID;
			}
			set
			{
				if ((this._actionID != value))
				{
					this.SendPropertyChanging();
					this._actionID = value;
					this.SendPropertyChanged("actionID");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Virtual so a subclass can extend it; with no subscribers the event is null and the call
		/// does nothing.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		/// <summary>
		/// Builds a fresh args object carrying the name the setter passed, for example
		/// "clusterName", unlike the shared empty args used for PropertyChanging.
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
