/*
 * Maps one row of dbo.StateActionOperationalAttributeDB for LINQ to SQL, holding five required
 * text columns: action, state, machine, operational attribute and cluster names. Those five
 * columns together form the primary key, while stateActionOperationalAttID is a database-generated
 * identity that is not part of the key. Setters follow the same equality check, PropertyChanging,
 * assignment and PropertyChanged sequence, with the events raised through the protected Send
 * methods.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq.Expressions;

namespace PMisuseAn
{
	[Table(Name = "dbo.StateActionOperationalAttributeDB")]
	public class StateActionOperationalAttributeDB : INotifyPropertyChanging, INotifyPropertyChanged
    {
		
		/// <summary>
		/// Shared empty-name args reused on every PropertyChanging raise instead of allocating one
		/// per assignment.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private string _actionName;
		
		private string _stateName;
		
		private string _machineName;
		
		private string _operationalAttribute;
		
		private string _clusterName;
		
		private int _stateActionOperationalAttID;

        public StateActionOperationalAttributeDB()
        {
        }
		
		/// <summary>
		/// First of five key columns: a row's identity is the combination of actionName, stateName,
		/// machineName, operationalAttribute and clusterName, so two objects with the same five
		/// values count as the same row for a DataContext.
		/// </summary>
		[Column(Storage="_actionName", DbType="NVarChar(50) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
		public string actionName
        {
            get
            {
                return this._actionName;
            }
            set
            {
                // Because this member is part of the key, LINQ to SQL does not support changing it
                // on an object already attached to a DataContext; set the key members before the
                // object is attached or inserted, and the same holds for the other four key
                // setters.
                if ((this._actionName != value))
                {
                    this.SendPropertyChanging();
                    this._actionName = value;
                    this.SendPropertyChanged("actionName");
                }
            }
        }

        [Column(Storage = "_stateName", DbType = "NVarChar(50) NOT NULL", CanBeNull = false, IsPrimaryKey = true)]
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
		
		[Column(Storage="_machineName", DbType="NVarChar(50) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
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

		[Column(Storage = "_operationalAttribute", DbType = "NVarChar(50) NOT NULL", CanBeNull = false, IsPrimaryKey = true)]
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
		
		[Column(Storage="_clusterName", DbType="NVarChar(50) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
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
		
		/// <summary>
		/// Identity column outside the key: the database generates it, and AutoSync.Always reloads
		/// it after both inserts and updates, so the database value replaces whatever this property
		/// held once the row is submitted.
		/// </summary>
		[Column(Storage="_stateActionOperationalAttID", AutoSync=AutoSync.Always, DbType="Int NOT NULL IDENTITY", IsDbGenerated=true)]
		public int stateActionOperationalAttID
		{
			get
			{
				return this._stateActionOperationalAttID;
			}
			set
			{
				if ((this._stateActionOperationalAttID != value))
				{
					this.SendPropertyChanging();
					this._stateActionOperationalAttID = value;
                    this.SendPropertyChanged("stateActionOperationalAttID");
				}
			}
		}

		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// No-op when nothing is subscribed; otherwise sends the shared empty-name args before the
		/// setter writes its field.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		/// <summary>
		/// Sends the name string the setter passed, for example "operationalAttribute", in a fresh
		/// args object after the field has been updated.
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
