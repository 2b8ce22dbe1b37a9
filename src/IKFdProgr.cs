/*
 * Declares the COM-visible contract that KFdProgr implements, so COM clients can choose the
 * service address, log in and call the remote operations. Most payloads arrive as plain objects,
 * which the implementation casts to object arrays.
 */
using System;
using System.Runtime.InteropServices;


namespace KFdProgrBD
{
	/// <summary>
	/// Descripción de IKFdProgrBD.
	/// </summary>
	[ComVisible(true)]
	[Guid("A5EF8FD4-0A29-4C04-B82A-22A89FA1CDB1")]
	public interface IKFdProgr
	{
				
		void Set_Appserver(string valueA, string valueB);
		int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
		int Generic (object pDataIN , out object pDataOUT );
		DateTime BuscarFechaServidor();
		void ActualizarSalidas( string pStCodProg );
		void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT) ;
		int GenerarRMT(object pDataIN);
		void AsignaEmpresa(object pDataIN);
		int EjecutarSQL (object pDataIN , out object pDataOUT , out string pStError );						                
	}
}
