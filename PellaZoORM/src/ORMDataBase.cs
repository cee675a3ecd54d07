/*
 * Wraps a caller-supplied IDbConnection. Open and Close act only when a connection is set and its
 * state needs the change. Every command method requires an open connection and throws
 * InvalidOperationException otherwise.
 */
using System;
using System.Data;
using System.ComponentModel;
using PellaZo.ORM;
using PellaZo.ORM.DOM;

namespace PellaZo.ORM
{
	public class ORMDataBase : System.IDisposable
	{
		private IDbConnection _Connection = null;
		public IDbConnection Connection
		{
			get{ return _Connection; }
			set { _Connection = value; }
		}

		[Browsable(false)]
		public bool IsOpen 
		{
			get  
			{
				return ( Connection  != null && Connection.State == ConnectionState.Open );
			}
		}

		public bool Open()
		{
			if ( Connection != null )
			{
				if ( Connection.State != ConnectionState.Open)
				{
					Connection.Open();
				}
				return true;
			}
			return false;
		}

		public void Close()
		{
			if ( Connection != null )
			{
				if ( Connection.State == ConnectionState.Open )
				{
					Connection.Close();
				}
			}
		}

		public int ExecuteNonQuery(ORMDBCommand cmd)
		{
			CheckConnection();
			// The command is disposed as soon as the result is read.
			using(IDbCommand command = cmd.CreateCommand(Connection))
			{
				return  command.ExecuteNonQuery();
			}
		}

		public object ExecuteScalar(ORMDBCommand cmd)
		{
			CheckConnection();
			using(IDbCommand command = cmd.CreateCommand(Connection))
			{
				return  command.ExecuteScalar();
			}
		}

		/// <summary>
		/// The returned command is not disposed here; the caller owns it.
		/// </summary>
		public IDbCommand CreateCommand(ORMDBCommand cmd)
		{ 
			CheckConnection();
			return  cmd.CreateCommand(Connection);
		}

		public IDbCommand CreateCommand()
		{ 
			CheckConnection();
			return Connection.CreateCommand();
		}

		private void CheckConnection()
		{
			if ( !(this._Connection != null &&  this._Connection.State == ConnectionState.Open ) )
			{ 
				throw new InvalidOperationException("Connection isnot opend");
			}
		}


		#region IDisposable 成员

		/// <summary>
		/// Closes and disposes the connection and forgets it, so a second call does nothing.
		/// </summary>
		public void Dispose()
		{
			if ( this._Connection != null )
			{
				_Connection.Close();
				_Connection.Dispose();
				_Connection = null;
			}
		}

		#endregion
	}
}
