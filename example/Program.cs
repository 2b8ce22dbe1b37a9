// Ejemplo: la parte del cliente de escritorio. Sin COM aquí, crea KFdProgr directamente.
using System;
using KFdProgrBD;

namespace Example
{
	class Program
	{
		static int Main(string[] args)
		{
			// The server address and the user code are required and the SQL text is optional.
			// Fewer than two arguments prints usage and exits with code 2.
			if (args.Length < 2)
			{
				Console.WriteLine("Uso: Example.exe <dirección del servidor> <usuario> [sql]");
				return 2;
			}
			KFdProgr kfd = new KFdProgr();
			kfd.Set_Appserver(args[0], "KFdProgrWCF");
			object datos;
			string error;
			// A result of 1 means the login failed and error carries the message. Any other result
			// continues.
			if (kfd.ProgramLogin(new object[] { args[1] }, out datos, out error) == 1)
			{
				Console.WriteLine(error);
				return 1;
			}
			// A successful login that returns an array prints its items joined with commas.
			// Otherwise the error text is printed instead.
			Console.WriteLine("Login: " + (datos is object[] ? string.Join(", ", (object[])datos) : error));
			Console.WriteLine("Fecha del servidor: " + kfd.BuscarFechaServidor());
			if (args.Length > 2)
			{
				if (kfd.EjecutarSQL(new object[] { args[2] }, out datos, out error) == 1)
				{
					Console.WriteLine(error);
				}
				else
				{
					// Each row of the result is itself an object[] of column values, printed
					// tab-separated.
					foreach (object fila in (object[])datos)
					{
						Console.WriteLine(string.Join("\t", (object[])fila));
					}
				}
			}
			kfd.Dispose();
			return 0;
		}
	}
}
