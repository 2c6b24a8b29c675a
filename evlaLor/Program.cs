/*
 * Runs the assembly as a Windows service by default, or, when the first argument is a console,
 * install or uninstall switch, runs it in the foreground or registers or removes it. Console mode
 * calls the service's start method, waits for Q, then calls its stop method. Install and uninstall
 * go through AssemblyInstaller on this assembly, and roll back if any step throws. Installer
 * errors are printed, not passed out of Main.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.Reflection;
using System.ServiceProcess;

namespace evlaLor
{
    static class Program
    {
        static void Main(string[] args)
        {
            if (args.Length > 0)
            {
                // ToLower lets "/C" and "-C" match as well; any other first argument falls through
                // to the normal service start below.
                switch (args[0].ToLower())
                {
                    case "-c":
                    case "/c":
                        ConsoleRun(args);
                        return;
                    case "-i":
                    case "/i":
                        Install(false, args);
                        return;
                    case "-u":
                    case "/u":
                        Install(true, args);
                        return;
                }
            }


            // Reached when there is no recognized switch; ServiceBase.Run blocks until the service
            // control manager stops the service.
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] 
            { 
                new Service1() 
            };
            ServiceBase.Run(ServicesToRun);
        }

        static void ConsoleRun(string[] args)
        {
            Service1 myService = new Service1();

            myService.StartService(args);

            Console.WriteLine("Press Q to quit");
            ConsoleKeyInfo consoleKey;
            do
            {
                consoleKey = Console.ReadKey();
            } while (Char.ToUpper(consoleKey.KeyChar) != 'Q');

            myService.StopService();            
        }

        static void Install(bool undo, string[] args)
        {
            try
            {
                Console.WriteLine(undo ? "uninstalling" : "installing");
                using (AssemblyInstaller inst = new AssemblyInstaller(
                    typeof(Program).Assembly, undo ? new string[] { "/u", "/LogFile=" } : new string[] { "/LogFile=" }))
                {
                    IDictionary state = new Hashtable();
                    inst.UseNewContext = true;
                    try
                    {
                        if (undo)
                        {
                            inst.Uninstall(state);
                        }
                        else
                        {
                            inst.Install(state);
                            // Commit runs only after Install succeeds; a throw from either step
                            // goes to the rollback path.
                            inst.Commit(state);
                        }
                    }
                    catch
                    {
                        try
                        {
                            inst.Rollback(state);
                        }
                        catch
                        {
                            // we've tried our best
                        }
                        // Rethrowing after the rollback attempt lets the outer catch print the
                        // original failure's message, not a rollback error.
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
            }
        }
    }
}
