/*
 * Runs one batch script from the utils folder, picked by a single command-line word such as
 * install, start, stop, restart, uninstall or reset-config. Main checks the argument count and
 * switches to a handler. Each handler builds its script path and passes it to ExecuteProcess,
 * which runs the script and blocks until it exits.
 */
using System;
using System.IO;
using System.Diagnostics;

namespace synenor
{
    internal class Program
    {
        static void Main(string[] args)
        {
            // Exactly one argument is accepted; with none or several, a message is printed and no
            // script runs.
            if (args.Length == 0 || args.Length > 1)
            {
                Console.WriteLine("Передано неверное число параметров");
                return;
            }

            // Matching is exact and case-sensitive, so "Install" falls to the default branch.
            // Short forms "-i", "-u" and "-rc" reach the same handlers as their long names.
            switch (args[0])
            {
                case "install":
                    InstallService();
                    break;
                case "-i":
                    InstallService();
                    break;
                case "uninstall":
                    UninstallService();
                    break;
                case "-u":
                    UninstallService();
                    break;
                case "start":
                    StartService();
                    break;
                case "stop":                    
                    StopService();
                    break;
                case "restart":                    
                    RestartService();
                    break;
                case "reset-config":                    
                    ResetConfig();
                    break;
                case "-rc":                    
                    ResetConfig();
                    break;
                default:
                    Console.WriteLine("Неизвестная команда");
                    break;
            }

        }

        private static void ResetConfig()
        {
            // Start the child process.
            string scriptName = Path.Combine(".\\utils", "resetconfig.bat");
            ExecuteProcess(scriptName);


        }

        private static void RestartService()
        {
            // Start the child process.
            string scriptName = Path.Combine(".\\utils", "restart.bat");
            ExecuteProcess(scriptName);


        }

        private static void StopService()
        {
            // Start the child process.
            string scriptName = Path.Combine(".\\utils", "stop.bat");
            ExecuteProcess(scriptName);


        }

        private static void StartService()
        {
            // Start the child process.
            string scriptName = Path.Combine(".\\utils", "start.bat");
            ExecuteProcess(scriptName);


        }

        private static void UninstallService()
        {
            // Start the child process.
            string scriptName = Path.Combine(".\\utils", "uninstall.bat");
            ExecuteProcess(scriptName);


        }

        private static void InstallService()
        {
            // Запускаем файл скрипта            
            string scriptName = Path.Combine(".\\utils", "install.bat");
            ExecuteProcess(scriptName);

        }

        private static void ExecuteProcess(string utilName)
        {
            // Start the child process.
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.UseShellExecute = false;
            startInfo.FileName = utilName;
            // The using block disposes the Process only after WaitForExit returns, so the program
            // ends no earlier than the script.
            using (Process process = Process.Start(startInfo))
            {
                process.WaitForExit();
            }

        }



    }
}
