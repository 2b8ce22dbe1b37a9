// Stand-in for the application server: the KFdProgrWCF service, over one in-memory SQLite database.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Mono.Data.Sqlite;
using KFdProgrBD.ServiceReference;

namespace AppServer
{
	/// <summary>
	/// Una instancia por sesión; la base de datos es una sola para todo el proceso.
	/// Un proveedor es la tabla de ese nombre.
	/// </summary>
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
	public class Servicio : IKFdProgrWCF
	{
		static readonly SqliteConnection bd = AbrirBD();
		string usuario;
		object empresa;

		static SqliteConnection AbrirBD()
		{
			SqliteConnection conexion = new SqliteConnection("Data Source=:memory:");
			conexion.Open();
			using (SqliteCommand cmd = new SqliteCommand("CREATE TABLE Salidas(programa, usuario, fecha); CREATE TABLE Programas(codigo, ruta); CREATE TABLE RMT(bd, cedula, pdf);", conexion))
			{
				cmd.ExecuteNonQuery();
			}
			return conexion;
		}

		/// <summary>
		/// Ejecuta sql con los valores en sus ? y lee el resultado; un error de SQL llega al cliente como FaultException.
		/// </summary>
		static T Sql<T>(string sql, IEnumerable<object> valores, Func<SqliteDataReader, T> leer)
		{
			lock (bd)
			{
				try
				{
					using (SqliteCommand cmd = new SqliteCommand(sql, bd))
					{
						foreach (object valor in valores)
						{
							cmd.Parameters.Add(new SqliteParameter { Value = valor ?? DBNull.Value });
						}
						using (SqliteDataReader lector = cmd.ExecuteReader())
						{
							return leer(lector);
						}
					}
				}
				catch (SqliteException e)
				{
					throw new FaultException(e.Message);
				}
			}
		}

		/// <summary>
		/// Las filas (object[]) del resultado, a lo más max cuando max >= 0; DBNull sale como null.
		/// </summary>
		static object[] Consultar(string sql, IEnumerable<object> valores, int max = -1)
		{
			return Sql(sql, valores, lector =>
			{
				List<object> filas = new List<object>();
				while ((max < 0 || filas.Count < max) && lector.Read())
				{
					object[] fila = new object[lector.FieldCount];
					lector.GetValues(fila);
					filas.Add(fila.Select(v => v is DBNull ? null : v).ToArray());
				}
				return filas.ToArray();
			});
		}

		static string Tabla(string nombre)
		{
			return "\"" + nombre.Replace("\"", "\"\"") + "\"";
		}

		static string[] Columnas(string tabla)
		{
			return Sql("SELECT * FROM " + Tabla(tabla) + " LIMIT 0", new object[0], lector => Enumerable.Range(0, lector.FieldCount).Select(lector.GetName).ToArray());
		}

		/// <summary>
		/// Params como valores a enlazar: un object[], un solo valor o null; los "" no se enlazan.
		/// </summary>
		static IEnumerable<object> Valores(object parametros)
		{
			object[] lista = parametros as object[] ?? (parametros == null ? new object[0] : new[] { parametros });
			return lista.Where(v => !"".Equals(v));
		}

		static string Texto(object[] datos, int i)
		{
			return datos == null ? "" : Convert.ToString(datos.ElementAtOrDefault(i));
		}

		void Sesion()
		{
			if (usuario == null)
			{
				throw new FaultException("Debe iniciar sesión primero con ProgramLogin");
			}
		}

		public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
		{
			string codigo = Texto(pDataIN, 0);
			if (codigo == "")
			{
				pDataOUT = new object[0];
				pStError = "Falta el código de usuario";
				return 1;
			}
			usuario = codigo;
			pDataOUT = new object[] { usuario };
			pStError = "";
			return 0;
		}

		public void AsignaEmpresa(object[] pDataIN)
		{
			Sesion();
			empresa = pDataIN[0];
		}

		public int Generic(object[] pDataIN, out object[] pDataOUT)
		{
			Sesion();
			pDataOUT = new object[] { usuario, empresa }.Concat(pDataIN).ToArray();
			return pDataIN.Length;
		}

		public DateTime BuscarFechaServidor()
		{
			Sesion();
			return DateTime.Now;
		}

		public object AS_GetProviderNames()
		{
			Sesion();
			return string.Join(",", Consultar("SELECT name FROM sqlite_master WHERE type = 'table' ORDER BY name", new object[0]).Select(f => ((object[])f)[0]));
		}

		public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
		{
			Sesion();
			object[] filas = Consultar(!string.IsNullOrEmpty(CommandText) ? CommandText : "SELECT * FROM " + Tabla(ProviderName), Valores(Params), Count);
			RecsOut = filas.Length;
			return filas;
		}

		public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
		{
			Sesion();
			Consultar(CommandText, Valores(Params));
		}

		public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
		{
			Sesion();
			List<object> errores = new List<object>();
			foreach (object[] fila in (object[])Delta)
			{
				if (MaxErrors >= 0 && errores.Count > MaxErrors)
				{
					break;
				}
				try
				{
					Consultar("INSERT INTO " + Tabla(ProviderName) + " VALUES (" + string.Join(",", fila.Select(v => "?")) + ")", fila);
				}
				catch (FaultException e)
				{
					errores.Add(e.Message);
				}
			}
			ErrorCount = errores.Count;
			return errores.Count == 0 ? null : errores.ToArray();
		}

		public object AS_GetParams(string ProviderName, ref object OwnerData)
		{
			Sesion();
			return Columnas(ProviderName).Cast<object>().ToArray();
		}

		/// <summary>
		/// Filas cuya primera columna es igual a uno de los valores.
		/// </summary>
		static object[] FilasPorClave(string tabla, object[] valores)
		{
			string columna = Tabla(Columnas(tabla)[0]);
			return Consultar("SELECT * FROM " + Tabla(tabla) + " WHERE " + columna + " IN (" + string.Join(",", valores.Select(v => "?")) + ")", valores);
		}

		public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
		{
			Sesion();
			return FilasPorClave(ProviderName, new[] { Row }).FirstOrDefault();
		}

		public object AS_DataRequest(string ProviderName, object[] Data)
		{
			Sesion();
			return FilasPorClave(ProviderName, Data);
		}

		public void ActualizarSalidas(string pStCodProg)
		{
			Sesion();
			Consultar("INSERT INTO Salidas VALUES (?, ?, ?)", new object[] { pStCodProg, usuario, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") });
		}

		public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
		{
			Sesion();
			pDataOUT = pArrPrograma.Select(programa =>
			{
				object[] fila = (object[])Consultar("SELECT ruta FROM Programas WHERE codigo = ?", new[] { programa }, 1).FirstOrDefault();
				return fila == null ? "" : fila[0] + (string.IsNullOrEmpty(pStParams) ? "" : " " + pStParams);
			}).ToArray<object>();
		}

		public int GenerarRMT(object[] pDataIN)
		{
			Sesion();
			if (Texto(pDataIN, 0) == "" || Texto(pDataIN, 1) == "")
			{
				return 0;
			}
			Consultar("INSERT INTO RMT VALUES (?, ?, ?)", new[] { pDataIN[0], pDataIN[1], pDataIN.ElementAtOrDefault(2) });
			return 1;
		}

		public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
		{
			Sesion();
			try
			{
				pDataOUT = Consultar(Texto(pDataIN, 0), pDataIN.Skip(1));
				pStError = "";
				return 0;
			}
			catch (FaultException e)
			{
				pDataOUT = new object[0];
				pStError = e.Message;
				return 1;
			}
		}
	}
}
