// Stand-in for the game's server: console start. Usage: Servidor <port> [datos.json]
// Listens on 127.0.0.1 only, prints the master URL and runs until Enter or Ctrl-C.
using System;
using System.Threading;

namespace Servidor
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int puerto = 0;
            if (args.Length > 0 && !int.TryParse(args[0], out puerto))
            {
                Console.Error.WriteLine("Uso: Servidor <puerto> [datos.json]");
                return 2;
            }

            ServidorJuego servidor = new ServidorJuego(args.Length > 1 ? args[1] : null);
            servidor.Iniciar(puerto);
            Console.WriteLine(servidor.UrlMaster);
            Console.WriteLine("Servidor de juego en " + servidor.UrlJuego + " (Enter o Ctrl-C para parar)");

            ManualResetEvent parar = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; parar.Set(); };
            Thread lector = new Thread(() =>
            {
                // Enter para; si la entrada se cierra (sin consola) se sigue hasta Ctrl-C.
                if (Console.In.ReadLine() != null)
                    parar.Set();
            }) { IsBackground = true };
            lector.Start();

            parar.WaitOne();
            servidor.Detener();
            return 0;
        }
    }
}
