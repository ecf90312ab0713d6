// Does a Kactus client program's part: creates KNmNovte, connects, logs in, applies an update
// to a provider and reads it back.
// Example HOST PORT USER PASSWORD PROVIDER TEXT
using System;
using System.Text;
using AppServerBridge;

public static class Example
{
    public static void Main(string[] args)
    {
        using (KNmNovte server = new KNmNovte())
        {
            // The channel opens here, so the server must already be listening.
            server.Set_Appserver(args[0], args[1]);
            object dataOut;
            string error;
            int login = server.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
            Console.WriteLine("Login: " + login + " " + error);
            // Any nonzero code ends the run, because the calls below need a logged-in session.
            if (login != 0)
                return;
            Console.WriteLine("Server date: " + server.BuscarFechaServidor());

            int errorCount, recsOut;
            // A DBNull Params reaches the service as the one-element array [""].
            object ownerData = null, parameters = DBNull.Value;
            server.AS_ApplyUpdates(args[4], Encoding.UTF8.GetBytes(args[5]), -1, out errorCount, ref ownerData);
            Console.WriteLine("Applied to " + args[4] + ", errors: " + errorCount);
            Console.WriteLine("Providers: " + server.AS_GetProviderNames());
            object records = server.AS_GetRecords(args[4], -1, out recsOut, 0, "", ref parameters, ref ownerData);
            // The cast assumes the provider answers with a byte array.
            Console.WriteLine("Records of " + args[4] + ": " + Encoding.UTF8.GetString((byte[])records));
        }
    }
}
