// The start of the game: does Unity's part (settings, scene table, frames, typed commands) and no more.
using System;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// Arguments: the master server URL (e.g. http://127.0.0.1:5000/master) and optionally the first scene
        /// (default "Preloader"; the dev starts are "EnvSelector" and "DeveloperPanel"). Runs frames
        /// until the first screen shows, then reads commands from standard input (see Consola).
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 1 || string.IsNullOrWhiteSpace(args[0]))
            {
                Console.Error.WriteLine("uso: dotnet run --project example -- <URL del master server> [primera escena]   (p. ej. http://127.0.0.1:5000/master)");
                return 2;
            }

            string primeraEscena = args.Length > 1 ? args[1] : "Preloader";
            if (!Arranque.Iniciar(args[0], primeraEscena))
            {
                Console.Error.WriteLine("El juego no ha llegado a ninguna pantalla.");
            }

            Consola consola = new Consola();
            Console.WriteLine(consola.Ver());
            Console.WriteLine("órdenes: ver | pulsar <Mensaje> [objeto [argumento]] | escribir <objeto> <texto> | tocar x,y[,dx,dy] [segundos] | deslizar <objeto> <valor> | esperar <segundos> | salir");

            string linea;
            while (!consola.Terminado && (linea = Console.ReadLine()) != null)
            {
                string salida = consola.Ejecutar(linea);
                if (salida.Length > 0)
                {
                    Console.WriteLine(salida);
                }
            }
            return 0;
        }
    }
}
