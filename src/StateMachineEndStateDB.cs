/*
 * Maps one row of the table dbo.StateMachineEndStateDB through LINQ to SQL attributes, recording
 * an end state for a machine within a cluster. Each setter raises PropertyChanging before the
 * field is written and PropertyChanged after, and only when the new value differs, which lets a
 * DataContext track edits to the entity.
 */
#pragma warning disable 1591

namespace PMisuseAn
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.StateMachineEndStateDB")]
	public class StateMachineEndStateDB : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// One shared instance with an empty property name is reused for every PropertyChanging
		/// raise, since the changing property's name is never passed.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private string _endState;
		
		private string _machineName;
		
		private string _clusterName;
		
		public StateMachineEndStateDB()
		{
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
				// String inequality compares by value, so assigning an equal string raises neither
				// event and records no change.
				if ((this._endState != value))
				{
					// Raised before the write so listeners still observe the old value.
					this.SendPropertyChanging();
					this._endState = value;
					this.SendPropertyChanged("endState");
				}
			}
		}
		
		/// <summary>
		/// machineName and clusterName together form the composite primary key, so changing either
		/// on an attached entity alters its identity.
		/// </summary>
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
			// With no handlers attached, nothing is raised.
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
