// Runs a device stand-in on its loopback address:
//   Devices.exe controller ADDRESS   a model 1 controller; each line on standard input is a new state JSON
//   Devices.exe camera ADDRESS       a BSP camera on port 80
using System;
using System.Net;
using System.Threading;

namespace Devices
{
    internal class Program
    {
        static void Main(string[] args)
        {
            if (args.Length != 2 || (args[0] != "controller" && args[0] != "camera"))
            {
                Console.WriteLine("Devices.exe controller|camera ADDRESS");
                return;
            }

            var address = IPAddress.Parse(args[1]);
            if (args[0] == "camera")
            {
                new CameraStandIn(address).Start();
                Thread.Sleep(Timeout.Infinite);
            }

            var controller = new ControllerStandIn(address);
            controller.Start();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                controller.State = line;
            }
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
