/*
 * Exposes a COM-visible proxy that forwards each Midas app-server call and each IKFdProgr
 * operation to a WCF service channel held in com. Set_Appserver builds that channel and keeps the
 * address and service name, and ProgramLogin keeps its input, so InicializaServer can later
 * rebuild the channel and log in again with the same data. Several methods catch a
 * CommunicationException or TimeoutException, reconnect this way and repeat the call once. Others
 * turn those errors into a COMException carrying the inactivity message. Service faults and other
 * errors are rethrown as COMException, and Dispose closes or aborts the channel.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using Midas;
using KactusDiscovery;
using KFdProgrBD.ServiceReference;

namespace KFdProgrBD
{
	/// <summary>
	/// Description of KFdProgrBD.
	/// </summary>
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[Guid("A6F9C5F9-95F9-498B-9571-34CA90F38206")]
	[ProgId("KFdProgrBD.KFdProgr")]
	public class KFdProgr : IKFdProgr, Midas.IAppServer, IDisposable
	{
		/// <summary>
		/// Appended to the exception type name when a dropped connection or timeout is reported to
		/// the COM caller instead of being retried.
		/// </summary>
		string MensajeInactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
		/// <summary>
		/// Channel to the service. It is assigned only in Set_Appserver, so a call made before that
		/// hits a NullReferenceException, which the general catch turns into a COMException.
		/// </summary>
		IKFdProgrWCF com;
		/// <summary>
		/// Login input saved by ProgramLogin and replayed by InicializaServer; g_data_out and
		/// g_Txterror only receive the outputs of that replay.
		/// </summary>
		object g_data_in;
		object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Address and service name kept by Set_Appserver so InicializaServer can rebuild the
        /// channel with the same values.
        /// </summary>
        string g_direccion;
        string g_servicio;		
        		
		/// <summary>
		/// Creates no channel; com stays null until Set_Appserver is called.
		/// </summary>
		public KFdProgr()
		{
			
		}
		/// <summary>
		/// Rebuilds the channel from the saved address and service name, then logs in again with
		/// the saved input. A result of 1 is treated as a failed login and raised with the
		/// service's error text. ProgramLogin returns 0 on a dropped connection or timeout, so
		/// those cases do not throw here.
		/// </summary>
		private void InicializaServer()
		{
			Set_Appserver(g_direccion,g_servicio);
			if(ProgramLogin(g_data_in,out g_data_out,out g_Txterror)==1)
			{
				throw new COMException(g_Txterror);
			}
		}
		public void Set_Appserver(string valueA, string valueB)
        {
            g_direccion=valueA;
            g_servicio=valueB;
            // Each call creates a new wrapper, and com is pointed at its channel. The previous
            // channel, often faulted after a dropped connection, is aborted so it is not left open.
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            com = new ServiceWrapper<IKFdProgrWCF>(valueA, valueB).Channel;
        }
		private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
		#region IKFdProgrBD Members

		public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
		{
            try
            {
                object ret = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, so a COM caller receives a Null variant
                // rather than an Empty one.
                if (ret == null)
                {
                	
                    return DBNull.Value;
                }
                return ret;
            }

            catch (FaultException f)
            {
                // FaultException derives from CommunicationException, so it must be caught first.
                // A fault sent by the service is passed on without a retry.
                throw new COMException(f.Message);
            }
            catch (CommunicationException)
            {
                //Comunication Exception y Timeout se llama a metodo que inicializa server y se llama al mismo metodo y se reinicia el objeto comm
               InicializaServer();
               // This retry runs inside a catch block. If it fails too, the exception is not
               // handled by this try and reaches the caller without being turned into a
               // COMException.
               object ret = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (ret == null)
                {
                	
                    return DBNull.Value;
                }
                return ret;
            }
            catch (TimeoutException)
            {
								// Timeouts get the same single reconnect and retry as dropped
								// connections.
								InicializaServer();
               object ret = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (ret == null)
                {
                	
                    return DBNull.Value;
                }
                return ret;
                
            }
            catch (Exception e)
            {
                // Any other error keeps its type name, joined to the message with no separator.
                throw new COMException(e.GetType().FullName + e.Message);
            }
		}

		public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
		{
			 // CommandText is sent as an empty string rather than null.
			 if (CommandText == null)
            {
                CommandText = "";
            }
            if (Params is DBNull)
            {
                // A DBNull Params becomes an empty string, so the service receives a one-element
                // array holding an empty string.
                Params = "";
            }
            object[] p;
            // The service takes an object array. An array is passed as is and any other value is
            // wrapped, so Params = 5 is sent as {5}.
            if (Params is object[] && !(Params is DBNull))
            {
                p = (object[]) Params;
            }
            else
            {
                p = new object[1];
                p[0] = Params;
            }
            try
            {
								object ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p, ref OwnerData);
                // The caller's Params is reset to an empty string after the call; any values the
                // service writes back into p are not returned to it.
                Params = "";
                return ret;
            }
            catch (FaultException f)
            {
                throw new COMException(f.Message);
            }
            catch (CommunicationException)
            {
                //Comunication Exception y Timeout se llama a metodo que inicializa server y se llama al mismo metodo y se reinicia el objeto comm
               InicializaServer();
							object ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p, ref OwnerData);
                Params = "";
                return ret;
            }
            catch (TimeoutException)
            {
								InicializaServer();
								object ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p, ref OwnerData);
                Params = "";
                return ret;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
		}

		public object AS_DataRequest(string ProviderName, object Data)
		{
			 object[] p;
            // Anything other than DBNull is cast to object[] before the try, so a non-array Data
            // throws InvalidCastException directly rather than a COMException. DBNull is sent as a
            // one-element array holding an empty string.
            if (!(Data is DBNull))
            {
                p = (object[])Data;
            }
            else
            {
                p = new object[1];
                p[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, p);
            }
            catch (FaultException f)
            {
                throw new COMException(f.Message);
            }
            catch (CommunicationException)
            {
               // Only a dropped connection is retried here; a timeout is reported with the
               // inactivity message.
               InicializaServer();
					return com.AS_DataRequest(ProviderName, p);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
		}

		public object AS_GetProviderNames()
		{
			try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException f)
            {
                throw new COMException(f.Message);
            }
            catch (CommunicationException)
            {
               // Reconnects and repeats the call once; if the repeat also fails, its exception is
               // not caught here.
               InicializaServer();
					return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
		}

		public object AS_GetParams(string ProviderName, ref object OwnerData)
		{
			 try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException f)
            {
                throw new COMException(f.Message);
            }
            catch (CommunicationException)
            {
               InicializaServer();
				return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
		}

		public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
		{
			 try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException f)
            {
                throw new COMException(f.Message);
            }
            catch (CommunicationException)
            {
               InicializaServer();
			return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
		}

		public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
		{
			try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException f)
            {
                throw new COMException(f.Message);
            }
            catch (CommunicationException cex)
            {
                // No reconnect here, and the connection error's own message is raised without its
                // type name.
                throw new COMException(cex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
		}

		public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the cast so InicializaServer can replay this login after a
                // reconnect. The cast runs inside the try, so a non-array input surfaces as a
                // COMException carrying only the message.
                g_data_in = p_data_in;
								object[] _in = (object[])p_data_in;
								object[] _out;
								
								// The service's return value is passed back unchanged;
								// InicializaServer treats 1 as a failed login.
								int ret=com.ProgramLogin(_in,out _out,out p_txtError);
								p_data_out = _out;							
								
                return ret;
            }
            catch (FaultException f)
            {
                throw new COMException(f.Message);
            }
            catch (CommunicationException cex)
            {
                // A dropped connection or timeout does not throw. The method returns 0, sets the
                // output data to the boxed integer 0 and passes the error text back.
                p_data_out = 0;
                p_txtError = cex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }
		
		public int Generic (object pDataIN , out object pDataOUT ){
			object[] _in;
			// DBNull input is sent as a one-element array holding an empty string. Anything else
			// is cast outside the try, so a non-array input throws InvalidCastException that this
			// method does not convert.
			if(pDataIN is DBNull)
            {
                _in = new object[1];
                _in[0] = "";
            }
            else
            {
                _in = (object[])pDataIN;
            }
			
					try
				        {
				            object[] _out;
				            int ret = com.Generic(_in, out _out);
				            pDataOUT = _out;
				            return ret;
				        }
				        catch (FaultException f)
				        {
				            throw new COMException(f.Message);
				        }
				        catch (CommunicationException cex)
				        {
				            // No retry: dropped connections and timeouts both produce the
				            // inactivity message.
				            throw new COMException(cex.GetType().FullName + MensajeInactividad);
				        }
				        catch (TimeoutException ex)
				        {
				            throw new COMException(ex.GetType().FullName + MensajeInactividad);
				        }
				        catch (Exception e)
				        {
				            throw new COMException(e.GetType().FullName + e.Message);
				        }
		}
		
		public DateTime BuscarFechaServidor( )
		{

			try
		        {
		            return com.BuscarFechaServidor();
		        }
		        catch (FaultException f)
		        {
		            throw new COMException(f.Message);
		        }
		        catch (CommunicationException cex)
		        {
		            // Here and in the methods below, the type name and the message are separated
		            // by two spaces.
		            throw new COMException(cex.GetType().FullName + "  " + MensajeInactividad);
		        }
		        catch (TimeoutException ex)
		        {
		            throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
		        }
		        catch (Exception e)
		        {
		            throw new COMException(e.GetType().FullName + "  " + e.Message);
		        }
		}

		public void ActualizarSalidas( string pStCodProg){
				try
		        {
		            com.ActualizarSalidas(pStCodProg);
		        }
		        catch (FaultException f)
		        {
		            throw new COMException(f.Message);
		        }
		        catch (CommunicationException cex)
		        {
		            throw new COMException(cex.GetType().FullName + "  " + MensajeInactividad);
		        }
		        catch (TimeoutException ex)
		        {
		            throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
		        }
		        catch (Exception e)
		        {
		            throw new COMException(e.GetType().FullName + "  " + e.Message);
		        }
		}
		
		public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT) 
		{
			try
		        {
					// The cast runs inside the try, so a non-array argument is reported as a
					// COMException naming InvalidCastException.
					object[] _in = (object[])pArrPrograma;		  
					object[] _out;          
            		com.BuscarPathProgramaArreglo(_in, pStParams, pStTipUsua, pStCodUsua , out _out );
            		pDataOUT = _out;		            
		        }
		        catch (FaultException f)
		        {
		            throw new COMException(f.Message);
		        }
		        catch (CommunicationException cex)
		        {
		            throw new COMException(cex.GetType().FullName + "  " + MensajeInactividad);
		        }
		        catch (TimeoutException ex)
		        {
		            throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
		        }
		        catch (Exception e)
		        {
		            throw new COMException(e.GetType().FullName + "  " + e.Message);
		        }
		}
		
		
		/// <summary>
        /// Descripcion: Generar RMT
        /// </summary>
        /// <param name="pDataIN">Parameros en Object[](nombre bd indicada en el config, cedula de usuario, utilizar_rmt_pdf); Descripcion de retorno: (resultado de operacion: 1=True, 0=False,Archiv origen, path destino, Nombre BD; Codigo programa; Codigo Usuario)</param>
        /// <returns>Retorna resultado en entero</returns>
        public int GenerarRMT(object pDataIN)
		{
			try
		        {
		            object[] _in = (object[])pDataIN;		            
		            return com.GenerarRMT( _in );
		        }
		        catch (FaultException f)
		        {
		            throw new COMException(f.Message);
		        }
		        catch (CommunicationException cex)
		        {
		            throw new COMException(cex.GetType().FullName + "  " + MensajeInactividad);
		        }
		        catch (TimeoutException ex)
		        {
		            throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
		        }
		        catch (Exception e)
		        {
		            throw new COMException(e.GetType().FullName + "  " + e.Message);
		        }
		}
		
		public void AsignaEmpresa(object pDataIN)
		{
			try
		        {		        	
					object[] _in = (object[])pDataIN;		            
		            com.AsignaEmpresa ( _in );
		        }
		        catch (FaultException f)
		        {
		            throw new COMException(f.Message);
		        }
		        catch (CommunicationException cex)
		        {
		            throw new COMException(cex.GetType().FullName + "  " + MensajeInactividad);
		        }
		        catch (TimeoutException ex)
		        {
		            throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
		        }
		        catch (Exception e)
		        {
		            throw new COMException(e.GetType().FullName + "  " + e.Message);
		        }
		}
		
		public int EjecutarSQL (object pDataIN , out object pDataOUT , out string pStError )
		{		
			try
		        {
					object[] _in = (object[])pDataIN;	
					object[] _out;
		            int ret = com.EjecutarSQL( _in , out _out , out pStError );
		            pDataOUT = _out;
		            return ret;
		        }
		        catch (FaultException f)
		        {
		            throw new COMException(f.Message);
		        }
		        catch (CommunicationException)
		        {
		        	// Reconnects and repeats once, casting the input again inside the catch. A
		        	// second failure reaches the caller as thrown.
		        	InicializaServer();
		        	object[] _in = (object[])pDataIN;	
					object[] _out;
		            int ret = com.EjecutarSQL( _in , out _out , out pStError );
		            pDataOUT = _out;
		            return ret;
		        }
		        catch (TimeoutException)
		        {
		        	// Timeouts are retried the same way as dropped connections.
		        	InicializaServer();
		        	object[] _in = (object[])pDataIN;	
					object[] _out;
		            int ret = com.EjecutarSQL( _in , out _out , out pStError );
		            pDataOUT = _out;
		            return ret;
		        }
		        catch (Exception e)
		        {
		            throw new COMException(e.GetType().FullName + "  " + e.Message);
		        }
		}
		
		#endregion

		#region IDisposable Members

		/// <summary>
		/// Closes the channel normally but aborts it when it is faulted, because Close on a faulted
		/// WCF channel throws.
		/// </summary>
		public void Dispose()
		{
			// Nothing to release if Set_Appserver was never called.
			if (this.com != null)
			{
				IClientChannel channel = (IClientChannel)this.com;
				if (channel.State == CommunicationState.Faulted)
				{
					channel.Abort();
				}
				else
				{
					channel.Close();
				}
			}
		}

		#endregion
	}
}
