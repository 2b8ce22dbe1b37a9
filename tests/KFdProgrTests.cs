// Tests: a KFdProgr driven as the client does, against the stand-in server opened in-process.
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using KFdProgrBD;
using Xunit;

namespace Tests
{
	public class KFdProgrTests
	{
		/// <summary>
		/// Interlocked.Increment hands out 18521, 18522 and so on, one port per call, even when
		/// tests run in parallel. This keeps two hosts from ever listening on the same base
		/// address.
		/// </summary>
		static int puerto = 18520;

		/// <summary>
		/// Una dirección base en un puerto propio de cada test.
		/// </summary>
		static string Direccion()
		{
			return "net.tcp://localhost:" + Interlocked.Increment(ref puerto) + "/";
		}

		/// <summary>
		/// Callers must first open a host at direccion. The test fails here unless the login as
		/// "ana" returns 0.
		/// </summary>
		static KFdProgr Conectar(string direccion)
		{
			KFdProgr kfd = new KFdProgr();
			kfd.Set_Appserver(direccion, "KFdProgrWCF");
			object datos;
			string error;
			Assert.Equal(0, kfd.ProgramLogin(new object[] { "ana" }, out datos, out error));
			return kfd;
		}

		[Fact]
		public void Login()
		{
			string direccion = Direccion();
			using (ServiceHost host = AppServer.Program.Abrir(direccion))
			{
				KFdProgr kfd = new KFdProgr();
				object datos;
				string error;
				// Before Set_Appserver, ProgramLogin is expected to throw COMException rather than
				// return an error code.
				Assert.Throws<COMException>(() => kfd.ProgramLogin(new object[] { "ana" }, out datos, out error));
				kfd.Set_Appserver(direccion, "KFdProgrWCF");
				// An empty user code must come back as result 1, with an error text mentioning
				// "usuario".
				Assert.Equal(1, kfd.ProgramLogin(new object[] { "" }, out datos, out error));
				Assert.Contains("usuario", error);
				Assert.Equal(0, kfd.ProgramLogin(new object[] { "ana" }, out datos, out error));
				Assert.Equal(new object[] { "ana" }, datos);
				kfd.Dispose();
			}
		}

		[Fact]
		public void Registros()
		{
			string direccion = Direccion();
			using (ServiceHost host = AppServer.Program.Abrir(direccion))
			{
				KFdProgr kfd = Conectar(direccion);
				object parametros = null, owner = null;
				int n;
				kfd.AS_Execute("", "CREATE TABLE Registros(id, nombre)", ref parametros, ref owner);
				// Three complete rows insert cleanly, so the result must be DBNull.Value with
				// ErrorCount 0. The next call sends a one-value row to the two-column table, so it
				// must fail with an array of messages and a count of 1.
				Assert.Equal(DBNull.Value, kfd.AS_ApplyUpdates("Registros", new object[] { new object[] { 1, "uno" }, new object[] { 2, "dos" }, new object[] { 3, "tres" } }, -1, out n, ref owner));
				Assert.Equal(0, n);
				Assert.IsType<object[]>(kfd.AS_ApplyUpdates("Registros", new object[] { new object[] { 4 } }, -1, out n, ref owner));
				Assert.Equal(1, n);
				// Params is sent as DBNull.Value and must come back through the ref argument as
				// "".
				parametros = DBNull.Value;
				object[] filas = (object[])kfd.AS_GetRecords("Registros", -1, out n, 0, null, ref parametros, ref owner);
				Assert.Equal(3, n);
				// SQLite returns stored integers as Int64, hence 2L rather than 2.
				Assert.Equal(new object[] { 2L, "dos" }, filas[1]);
				Assert.Equal("", parametros);
				// A Count of 2 caps the result at two of the three rows.
				kfd.AS_GetRecords("Registros", 2, out n, 0, null, ref parametros, ref owner);
				Assert.Equal(2, n);
				// A single non-array value is bound to the one ? placeholder.
				parametros = 3;
				filas = (object[])kfd.AS_GetRecords("Registros", -1, out n, 0, "SELECT nombre FROM Registros WHERE id = ?", ref parametros, ref owner);
				Assert.Equal(new object[] { "tres" }, filas[0]);
				Assert.Contains("Registros", ((string)kfd.AS_GetProviderNames()).Split(','));
				Assert.Equal(new object[] { "id", "nombre" }, kfd.AS_GetParams("Registros", ref owner));
				// The lookup matches the table's first column, so 2 finds the row (2, "dos").
				Assert.Equal(new object[] { 2L, "dos" }, kfd.AS_RowRequest("Registros", 2, 0, ref owner));
				// Keys 1 and 3 each match one row, giving two rows.
				Assert.Equal(2, ((object[])kfd.AS_DataRequest("Registros", new object[] { 1, 3 })).Length);
				kfd.Dispose();
			}
		}

		[Fact]
		public void FallaDelServidor()
		{
			string direccion = Direccion();
			using (ServiceHost host = AppServer.Program.Abrir(direccion))
			{
				KFdProgr kfd = Conectar(direccion);
				object parametros = null, owner = null;
				// A SQL error on the server must surface as COMException carrying SQLite's
				// message. The call after it checks that the session still works.
				COMException e = Assert.Throws<COMException>(() => kfd.AS_Execute("", "SELEC 1", ref parametros, ref owner));
				Assert.Contains("syntax error", e.Message);
				kfd.BuscarFechaServidor();
				kfd.Dispose();
			}
		}

		[Fact]
		public void LlamadasDeSesion()
		{
			string direccion = Direccion();
			using (ServiceHost host = AppServer.Program.Abrir(direccion))
			{
				KFdProgr kfd = Conectar(direccion);
				object datos, parametros, owner = null;
				string error;
				int n;
				kfd.AsignaEmpresa(new object[] { "EMP1" });
				// Generic returns the number of inputs (1) and echoes the user, the company set
				// just before, then the inputs.
				Assert.Equal(1, kfd.Generic(new object[] { "x" }, out datos));
				Assert.Equal(new object[] { "ana", "EMP1", "x" }, datos);
				Assert.InRange(kfd.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
				kfd.ActualizarSalidas("PRG7");
				parametros = "PRG7";
				object[] filas = (object[])kfd.AS_GetRecords("Salidas", -1, out n, 0, "SELECT programa, usuario FROM Salidas WHERE programa = ?", ref parametros, ref owner);
				Assert.Equal(new object[] { "PRG7", "ana" }, filas[0]);
				parametros = new object[] { "PRG7", "/opt/prg7" };
				kfd.AS_Execute("", "INSERT INTO Programas VALUES (?, ?)", ref parametros, ref owner);
				// The known code gets its path plus " -v", and the unknown "NOHAY" gets "".
				kfd.BuscarPathProgramaArreglo(new object[] { "PRG7", "NOHAY" }, "-v", "", "ana", out datos);
				Assert.Equal(new object[] { "/opt/prg7 -v", "" }, datos);
				Assert.Equal(1, kfd.GenerarRMT(new object[] { "BD1", "123", 1 }));
				// An empty second value makes GenerarRMT return 0 without inserting anything.
				Assert.Equal(0, kfd.GenerarRMT(new object[] { "BD1", "", 1 }));
				Assert.Equal(0, kfd.EjecutarSQL(new object[] { "SELECT cedula FROM RMT WHERE bd = ?", "BD1" }, out datos, out error));
				Assert.Equal(new object[] { "123" }, ((object[])datos)[0]);
				Assert.Equal(1, kfd.EjecutarSQL(new object[] { "SELEC 1" }, out datos, out error));
				Assert.Contains("syntax error", error);
				kfd.Dispose();
			}
		}

		[Fact]
		public void Reconexion()
		{
			string direccion = Direccion();
			ServiceHost host = AppServer.Program.Abrir(direccion);
			KFdProgr kfd = Conectar(direccion);
			// Aborting the host drops the open session. The reopened host on the same address
			// still sees the same process-wide database, so the row inserted after the second
			// restart is still there for the query after the third.
			Func<ServiceHost> reiniciar = () =>
			{
				host.Abort();
				return AppServer.Program.Abrir(direccion);
			};
			object datos, parametros = "", owner = null;
			string error;
			int n;
			host = reiniciar();
			kfd.AS_GetRecords("Salidas", -1, out n, 0, "", ref parametros, ref owner);
			host = reiniciar();
			Assert.Equal(DBNull.Value, kfd.AS_ApplyUpdates("Salidas", new object[] { new object[] { "PRG8", "ana", "" } }, -1, out n, ref owner));
			host = reiniciar();
			Assert.Equal(0, kfd.EjecutarSQL(new object[] { "SELECT programa FROM Salidas" }, out datos, out error));
			host = reiniciar();
			// After the fourth restart, this call is expected to throw, not recover, with a
			// message containing "El tiempo de inactividad".
			COMException e = Assert.Throws<COMException>(() => kfd.BuscarFechaServidor());
			Assert.Contains("El tiempo de inactividad", e.Message);
			kfd = Conectar(direccion);
			// Even with the host aborted, a fresh login is expected to return 0, but with a
			// non-empty error text.
			host.Abort();
			Assert.Equal(0, kfd.ProgramLogin(new object[] { "ana" }, out datos, out error));
			Assert.NotEmpty(error);
			kfd.Dispose();
		}

		[Fact]
		public void Dispose()
		{
			// Disposing an instance that was never connected must not throw. After Dispose, calls
			// must throw COMException.
			new KFdProgr().Dispose();
			string direccion = Direccion();
			using (ServiceHost host = AppServer.Program.Abrir(direccion))
			{
				KFdProgr kfd = Conectar(direccion);
				kfd.Dispose();
				Assert.Throws<COMException>(() => kfd.BuscarFechaServidor());
			}
		}
	}
}
