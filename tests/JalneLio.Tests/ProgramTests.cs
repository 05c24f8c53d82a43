/*
 * Runs the built program the way its users do. The first test starts the service in a new folder
 * through ServiceFixture, checks the folders and config it creates, and checks that its port no
 * longer answers once stopped. The second builds the installer class by reflection and reads the
 * service settings it holds. The third runs the command-line tool with wrong arguments.
 */
using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceProcess;
using Verifide.ServiceUtils;
using Xunit;

namespace JalneLio.Tests
{
    /// <summary>
    /// The service under mono-service, its installer and the command-line tool, as their users run
    /// them.
    /// </summary>
    public class ProgramTests
    {
        [Fact]
        public void Service_started_under_mono_service_answers_on_its_default_port_and_stops()
        {
            var folder = ServiceFixture.NewFolder();
            var service = ServiceFixture.StartService(folder, "http://127.0.0.1:7070/object/");

            Assert.True(File.Exists(Path.Combine(folder, "config", "service.config")));
            Assert.True(Directory.Exists(Path.Combine(folder, "data")));
            Assert.True(Directory.Exists(Path.Combine(folder, "log")));
            Assert.True(ServiceFixture.StopService(folder, service));
            // WebClient throws WebException when the connection is refused, so this passes only if
            // the listener is really gone after StopService.
            Assert.Throws<WebException>(() => new WebClient().DownloadString("http://127.0.0.1:7070/object/"));
        }

        [Fact]
        public void Installer_registers_the_automatic_service_Jalnelio_that_restarts_on_failure()
        {
            // InstallUtil runs every installer class of the assembly that asks for it.
            var installerType = typeof(SynenorComplexService).Assembly.GetTypes()
                .Single(type => type.GetCustomAttributes(typeof(RunInstallerAttribute), false).Length > 0);
            // The Single above fails the test if no type, or more than one, carries
            // RunInstallerAttribute. The installer is only constructed, so its settings are read
            // without registering anything.
            var installer = (Installer)Activator.CreateInstance(installerType);

            // ServiceInstallerEx comes from the stub, which holds the recovery settings without
            // applying them, so this checks the values set rather than the behaviour of Windows.
            var serviceInstaller = installer.Installers.OfType<ServiceInstallerEx>().Single();
            Assert.Equal("Jalnelio", serviceInstaller.ServiceName);
            Assert.Equal(ServiceStartMode.Automatic, serviceInstaller.StartType);
            Assert.True(serviceInstaller.StartOnInstall);
            // Exactly one failure action must exist; its delay is not checked.
            Assert.Equal(RecoverAction.Restart, serviceInstaller.FailureActions.Single().Type);
            Assert.Equal(ServiceAccount.LocalSystem, installer.Installers.OfType<ServiceProcessInstaller>().Single().Account);
        }

        [Fact]
        public void Synenor_answers_a_wrong_number_of_arguments_and_an_unknown_command()
        {
            Assert.Equal("Передано неверное число параметров", ServiceFixture.Run("mono", "synenor.exe").Trim());
            Assert.Equal("Передано неверное число параметров", ServiceFixture.Run("mono", "synenor.exe start stop").Trim());
            // A capitalized "Install" must count as unknown, so the tool's commands are expected
            // to be case-sensitive.
            Assert.Equal("Неизвестная команда", ServiceFixture.Run("mono", "synenor.exe Install").Trim());
            Assert.True(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "utils", "install.bat")));
        }
    }
}
