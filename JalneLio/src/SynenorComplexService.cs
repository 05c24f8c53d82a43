/*
 * Hosts the monitoring Windows service. It builds a data context, a log repository, a complex
 * manager and a client manager, and the service object itself serves as every provider interface
 * those components call back into. The constructor first creates the data, log and config folders
 * beside the executable, then loads or creates the configuration and builds the managers; OnStart
 * and OnStop start and stop the two managers. Most provider methods look a record up in the data
 * context before they delegate or persist, and controller commands report expected refusals as an
 * OperationResult with an error message. Settings are reread from disk on each access, and the
 * installer registers the service under LocalSystem with automatic start.
 */
using MideTec.BusinessLogic.Enums;
using MideTec.BusinessLogic.Interfaces;
using MideTec.BusinessLogic.Models;
using MideTec.ClientManager;
using MideTec.Cryptography;
using MideTec.Cryptography.DES;
using MideTec.DataRepository;
using MideTec.LogRepository;
using MideTec.ComplexManager;
using JalneLio.Configuration;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Linq;
using System.Net;
using System.ServiceProcess;
using System.IO;
using Verifide.ServiceUtils;

namespace JalneLio
{
    public class SynenorComplexService : ServiceBase, 
        IObservableObjectProvider,
        IVideoComplexProvider,
        IVideoComplexStateProvider,
        IVideoComplexController,
        ILogProvider,
        IServiceConfigProvider
    {
        private DataContext _dataContext;
        private LogRepository _logRepository;
        private ClientManager _clientManager;
        private ComplexManager _complexManager;
        /// <summary>
        /// Every configuration read goes through this manager, which rereads the file each time.
        /// Getters therefore reflect the latest saved values, not the values from startup.
        /// </summary>
        private ConfigurationManager _configurationManager;
        private string _dataDirectoryPath;
        private string _logDirectoryPath;
        private string _configDirectoryPath;
        private IContainer components;

        public SynenorComplexService()
        {
            // Must run first, because the configuration manager, data context and log repository
            // below are given these folder paths.
            InitializeDirectories();
            // Created before CreateComplexManagerOption, which reads the timeouts through this
            // field. The first read also writes a default config file if none exists.
            _configurationManager = new ConfigurationManager(_configDirectoryPath);
            _dataContext = new DataContext(_dataDirectoryPath);
            // The service passes itself twice; it implements the provider interfaces the
            // repository calls back into.
            _logRepository = new LogRepository(_logDirectoryPath, this, this);
            ComplexManagerOption complexManagerOption = CreateComplexManagerOption();
            _complexManager = new ComplexManager(complexManagerOption, this, this);
            ClientManagerProviders clientManagerProviders = CreateClientManagerProviders();

            // Host and port are read once here and passed by value to the ClientManager. Values
            // saved later through SetServiceConfig reach it only when a new service instance is
            // constructed.
            var config = _configurationManager.GetConfiguration();
            _clientManager = new ClientManager(clientManagerProviders, config.HttpHost, config.HttpPort);

            InitializeComponent();
        }

        /// <summary>
        /// Runs the same start path without the service control manager. OnStart ignores its
        /// arguments, so null is accepted.
        /// </summary>
        public void OnDebug()
        {
            OnStart(null);
        }

        protected override void OnStart(string[] args)
        {
            // The client manager starts before the complex manager, and OnStop stops them in the
            // same order.
            _clientManager.Start();
            _complexManager.Start();
        }

        protected override void OnStop()
        {
            _clientManager.Stop();
            _complexManager.Stop();
        }

        private ComplexManagerOption CreateComplexManagerOption()
        {
            
            #region Параметры ComplexManager

            var config = _configurationManager.GetConfiguration();
            // Only the two timeouts come from the config file; every other option is fixed in code
            // and needs a rebuild to change.
            return new ComplexManagerOption
            {
                AccuracyTemperatureSensor = 2,
                ControllerResponseTimeout = config.VideoComplexResponseTimeout,
                MaxAllowableTemperature = 50,
                MinAllowableTemperature = -10,
                HeaterSwitchOnTemperature = 0,
                PingTimeout = config.VideoComplexPingTimeout,
                ControllerPort = 31517,
                ReceiveNotStateLocalPort = 39792,
                ReceiveStateLocalPort = 39791,
                MaxPollTime = 10000
            };
            #endregion
        }

        private ClientManagerProviders CreateClientManagerProviders()
        {
            // All six roles point at this instance, so the client manager reaches the data, log,
            // state and config logic through the interface implementations below.
            return new ClientManagerProviders
            {
                LogProvider = this,
                ObservableObjectProvider = this,
                VideoComplexController = this,
                VideoComplexProvider = this,
                VideoComplexStateProvider = this,
                ServiceConfigProvider = this
            };
        }

        private void InitializeDirectories()
        {
            // Paths are built from the application base directory, not the working directory,
            // which a Windows service does not set to the install folder.
            _dataDirectoryPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            // Directory.CreateDirectory already returns quietly for an existing folder, so this
            // existence check only skips a call.
            if (!DoesDirectoryExist(_dataDirectoryPath))
            {
                CreateDirectory(_dataDirectoryPath);
            }

            _logDirectoryPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log");
            if (!DoesDirectoryExist(_logDirectoryPath))
            {
                CreateDirectory(_logDirectoryPath);
            }

            _configDirectoryPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config");
            if (!DoesDirectoryExist(_configDirectoryPath))
            {
                CreateDirectory(_configDirectoryPath);
            }
        }

        private bool DoesDirectoryExist(string directoryPath)
        {
            return Directory.Exists(directoryPath);
        }

        private void CreateDirectory(string directoryPath)
        {
            Directory.CreateDirectory(directoryPath);
        }

        #region object provider implementation

        IEnumerable<ObservableObjectInfo> IObservableObjectProvider.SelectAll()
        {
            return _dataContext.ObservableObjectRepository.SelectAll();
        }

        ObservableObjectInfo IObservableObjectProvider.SelectById(int id)
        {
            return _dataContext.ObservableObjectRepository.SelectById(id);
        }

        /// <summary>
        /// Returns false instead of throwing when the id is unknown, and deletes and saves only
        /// when the object exists.
        /// </summary>
        bool IObservableObjectProvider.Remove(int id)
        {
            if (_dataContext.ObservableObjectRepository.SelectById(id) == null)
            {
                return false;
            }
            _dataContext.ObservableObjectRepository.Delete(id);
            _dataContext.Save();
            return true;
        }

        /// <summary>
        /// Reports an unknown id as false. Persistence happens through the repository's Save.
        /// </summary>
        bool IObservableObjectProvider.Update(ObservableObjectInfo objectInfo)
        {
            if (_dataContext.ObservableObjectRepository.SelectById(objectInfo.Id) == null)
            {
                return false;
            }
            _dataContext.ObservableObjectRepository.Update(objectInfo);
            _dataContext.ObservableObjectRepository.Save();
            return true;
        }

        /// <summary>
        /// Performs no existence or parent check and reports no result, unlike Remove and Update.
        /// </summary>
        void IObservableObjectProvider.Create(ObservableObjectInfo objectInfo)
        {
            _dataContext.ObservableObjectRepository.Create(objectInfo);
            _dataContext.ObservableObjectRepository.Save();
        }

        #endregion

        #region video complex provider implementation

        IEnumerable<VideoComplexInfo> IVideoComplexProvider.SelectAll()
        {
            return _dataContext.VideoComplexRepository.SelectAll();
        }

        VideoComplexInfo IVideoComplexProvider.SelectById(int id)
        {
            return _dataContext.VideoComplexRepository.SelectById(id);
        }

        bool IVideoComplexProvider.Remove(int id)
        {
            if (_dataContext.VideoComplexRepository.SelectById(id) == null)
            {
                return false;
            }
            _dataContext.VideoComplexRepository.Delete(id);
            _dataContext.VideoComplexRepository.Save();
            return true;
        }

        /// <summary>
        /// Succeeds only if the complex exists and its ModelId is unchanged, so the model of a
        /// stored complex cannot be switched through this method.
        /// </summary>
        bool IVideoComplexProvider.Update(VideoComplexInfo videoComplexInfo)
        {
            var videoComplex = _dataContext.VideoComplexRepository.SelectById(videoComplexInfo.Id);

            var isExist = videoComplex != null;
            var isTypeMatch = isExist && videoComplex.ModelId == videoComplexInfo.ModelId;

            if (!isExist) return false;
            if (!isTypeMatch) return false;

            // For the Synenor model, the controller at the submitted IP is asked for its actual
            // network settings. If it answers, its mask, gateway and IP replace the submitted
            // values before saving; if it returns null, the submitted values are kept.
            if (videoComplexInfo.ModelId == (int)VideoComplexModels.Synenor)
            {
                var synenorInfo = videoComplexInfo as SynenorComplexInfo;
                var net = _complexManager.GetControllerNetConfig(IPAddress.Parse(synenorInfo.ControllerIp));
                if (net != null)
                {
                    synenorInfo.ControllerNetMask = net.NetMask;
                    synenorInfo.ControllerGateway = net.Gateway;
                    synenorInfo.ControllerIp = net.IP;
                }
            }

            _dataContext.VideoComplexRepository.Update(videoComplexInfo);
            _dataContext.VideoComplexRepository.Save();
            return true;

        }

        /// <summary>
        /// A new complex must belong to an existing observable object, given by ObjectParentId;
        /// otherwise nothing is stored and false is returned.
        /// </summary>
        bool IVideoComplexProvider.Create(VideoComplexInfo videoComplexInfo)
        {
            var parent = _dataContext.ObservableObjectRepository.SelectById(videoComplexInfo.ObjectParentId);
            if (parent == null)
            {
                return false;
            }

            // The same controller lookup as in Update: stored network values follow the device
            // whenever it answers.
            if (videoComplexInfo.ModelId == (int)VideoComplexModels.Synenor)
            {
                var synenorInfo = videoComplexInfo as SynenorComplexInfo;
                var net = _complexManager.GetControllerNetConfig(IPAddress.Parse(synenorInfo.ControllerIp));
                if (net != null)
                {
                    synenorInfo.ControllerNetMask = net.NetMask;
                    synenorInfo.ControllerGateway = net.Gateway;
                    synenorInfo.ControllerIp = net.IP;
                }
            }
            _dataContext.VideoComplexRepository.Create(videoComplexInfo);
            _dataContext.VideoComplexRepository.Save();
            return true;
        }

        /// <summary>
        /// Builds a fixed list of the two supported models on every call; nothing is read from
        /// storage.
        /// </summary>
        IEnumerable<VideoComplexModel> IVideoComplexProvider.GetVideoComplexModels()
        {
            return new List<VideoComplexModel>
            {
                new VideoComplexModel{Id=(int)VideoComplexModels.Synenor, ModelName = "УСВК-0-220"},
                new VideoComplexModel{Id=(int)VideoComplexModels.BSP, ModelName = "УПВК-0-220"}
            };
        }

        #endregion

        #region state provider implementation

        /// <summary>
        /// States come live from the complex manager, not from the data context, so they describe
        /// the devices it is polling.
        /// </summary>
        IEnumerable<VideoComplexState> IVideoComplexStateProvider.SelectAll()
        {
            return _complexManager.GetVideoComplexStates();
        }

        VideoComplexState IVideoComplexStateProvider.SelectById(int videoComplexId)
        {
            return _complexManager.GetVideoComplexStateById(videoComplexId);
        }

        #endregion

        /// <summary>
        /// Refuses ids not in storage before asking the complex manager to reload the camera.
        /// </summary>
        bool IVideoComplexController.ReloadCamera(int videoComplexId)
        {
            var videoComplex = _dataContext.VideoComplexRepository.SelectById(videoComplexId);
            
            if (videoComplex == null) return false;
            return _complexManager.ReloadCamera(videoComplexId);
        }

        /// <summary>
        /// The checks run in order: the record exists, its model is Synenor, the controller answers
        /// Echo, and the new address is free. Only then is the configuration sent and stored. The
        /// first failure returns its message and changes nothing.
        /// </summary>
        OperationResult IVideoComplexController.SetControllerNetParameters(int videoComplexId, string controllerIP, string controllerNetMask, string controllerGateway)
        {
            var info = _dataContext.VideoComplexRepository.SelectById(videoComplexId);
            if (info == null)
                return new OperationResult { IsSuccess = false, Error = "Указан несуществующий видеокомплекс." };

            if (info.ModelId != (int)VideoComplexModels.Synenor)
                return new OperationResult { IsSuccess = false, Error = "Неверная модель видеокомплекса." };

            if (!_complexManager.Echo(info.Id))
                return new OperationResult { IsSuccess = false, Error = "Контроллер недоступен." };

            // IPAddress.Parse throws FormatException for malformed input, and it runs only after
            // the controller has already answered Echo.
            var ip = IPAddress.Parse(controllerIP);

            // The controller answers a ping of its own address, so only a new address is pinged.
            if (controllerIP != ((SynenorComplexInfo)info).ControllerIp && _complexManager.PingHost(ip))
                return new OperationResult { IsSuccess = false, Error = "Устанавливаемый IP-адрес уже занят другим устройством." };

            var net = new NetConfiguration { Gateway = controllerGateway, IP = controllerIP, NetMask = controllerNetMask };
            // The new settings go to the device first; the stored record is updated afterwards, so
            // it follows what was sent.
            _complexManager.SetControllerNetConfig(videoComplexId, net);

            ((SynenorComplexInfo)info).ControllerGateway = controllerGateway;
            ((SynenorComplexInfo)info).ControllerIp = controllerIP;
            ((SynenorComplexInfo)info).ControllerNetMask = controllerNetMask;

            _dataContext.VideoComplexRepository.Update(info);
            _dataContext.VideoComplexRepository.Save();
            return new OperationResult { IsSuccess = true};
        }

        /// <summary>
        /// Only the BSP model has this command. The device is addressed by its CameraIp, not by a
        /// controller address.
        /// </summary>
        OperationResult IVideoComplexController.ScreenWiper(int videoComplexId)
        {
            var info = _dataContext.VideoComplexRepository.SelectById(videoComplexId);
            if (info == null)
                return new OperationResult { IsSuccess = false, Error = "Указан несуществующий видеокомплекс." };
            if (info.ModelId != (int)VideoComplexModels.BSP)
                return new OperationResult { IsSuccess = false, Error = "Данная модель не имеет стеклоочистителя." };

            var result = _complexManager.ScreenWiper(info.CameraIp);
            if (result)
                return new OperationResult { IsSuccess = true};

            return new OperationResult { IsSuccess = false, Error = "Не удалось включить стеклоочиститель." };
        }

        /// <summary>
        /// Like ScreenWiper, this accepts only the BSP model and addresses the device by CameraIp;
        /// lightOn selects the new state.
        /// </summary>
        OperationResult IVideoComplexController.SwitchLight(int videoComplexId, bool lightOn)
        {
            var info = _dataContext.VideoComplexRepository.SelectById(videoComplexId);
            if (info == null)
                return new OperationResult { IsSuccess = false, Error = "Указан несуществующий видеокомплекс." };
            if (info.ModelId != (int)VideoComplexModels.BSP)
                return new OperationResult { IsSuccess = false, Error = "Данная модель не поддерживает эту команду." };

            var result = _complexManager.SwitchLight(info.CameraIp, lightOn);
            if (result)
                return new OperationResult { IsSuccess = true };

            return new OperationResult { IsSuccess = false, Error = "Не удалось переключить режим ИК подсветки." };
        }

        /// <summary>
        /// Passes the requested BSPCameraMode to the device at CameraIp; a false result from the
        /// complex manager becomes an error result.
        /// </summary>
        OperationResult IVideoComplexController.CameraMode(int videoComplexId, BSPCameraMode cameraMode)
        {
            var info = _dataContext.VideoComplexRepository.SelectById(videoComplexId);
            if (info == null)
                return new OperationResult { IsSuccess = false, Error = "Указан несуществующий видеокомплекс." };
            if (info.ModelId != (int)VideoComplexModels.BSP)
                return new OperationResult { IsSuccess = false, Error = "Данная модель не поддерживает эту команду." };

            var result = _complexManager.SwitchMode(info.CameraIp, cameraMode);
            if (result)
                return new OperationResult { IsSuccess = true };

            return new OperationResult { IsSuccess = false, Error = "Не удалось переключить режим работы камеры." };
        }
        

        #region log provider implementation

        /// <summary>
        /// Dispatches on ModelId to the typed CreateLog overload. A complex of any other model is
        /// not logged, and the timestamp is local time from DateTime.Now.
        /// </summary>
        void ILogProvider.CreateLog(VideoComplexInfo videoComplexInfo, LogType logType)
        {
            if (videoComplexInfo.ModelId == (int)VideoComplexModels.Synenor)
            {
                _logRepository.CreateLog(videoComplexInfo as SynenorComplexInfo, DateTime.Now, logType);
            }
            if (videoComplexInfo.ModelId == (int)VideoComplexModels.BSP)
            {
                _logRepository.CreateLog(videoComplexInfo as BSPComplexInfo, DateTime.Now, logType);
            }
        }

        /// <summary>
        /// The log queries pass straight to the repository, either for a single date or for an
        /// inclusive-looking from/to pair as the repository defines it.
        /// </summary>
        IEnumerable<Log> ILogProvider.GetLogsByComplex(int videoComplexId, DateTime logDate)
        {
            return _logRepository.GetLogsByComplex(videoComplexId, logDate);
        }

        IEnumerable<Log> ILogProvider.GetLogsByComplex(int videoComplexId, DateTime dateFrom, DateTime dateTo)
        {
            return _logRepository.GetLogsByComplex(videoComplexId, dateFrom, dateTo);
        }

        IEnumerable<Log> ILogProvider.GetLogsByObject(int objectId, DateTime logDate)
        {
            return _logRepository.GetLogsByObject(objectId, logDate);
        }

        IEnumerable<Log> ILogProvider.GetLogsByObject(int objectId, DateTime dataFrom, DateTime dataTo)
        {
            return _logRepository.GetLogsByObject(objectId, dataFrom, dataTo);
        }

        #endregion

        /// <summary>
        /// Exposes every setting except the admin password, read fresh from the file on each call.
        /// </summary>
        ServiceConfig IServiceConfigProvider.GetServiceConfig()
        {
            var config =_configurationManager.GetConfiguration();
            return new ServiceConfig
            {
                ControllerResponseTimeout = config.VideoComplexResponseTimeout,
                HttpHost = config.HttpHost,
                HttpPort = config.HttpPort,
                PingTimeout = config.VideoComplexPingTimeout                
            };
        }

        void IServiceConfigProvider.SetServiceConfig(ServiceConfig config)
        {
            // The stored config is read first so that its admin password carries over, because the
            // new values below take the password only from the stored config.
            var oldConfig = _configurationManager.GetConfiguration();

            // The namespace is also named Configuration, so the class name needs the extra
            // qualifier here.
            var newConfig = new Configuration.Configuration
            {
                AdminPassword = oldConfig.AdminPassword,
                HttpHost = config.HttpHost,
                HttpPort = config.HttpPort,
                VideoComplexPingTimeout = config.PingTimeout,
                VideoComplexResponseTimeout = config.ControllerResponseTimeout
            };

            _configurationManager.SetConfiguration(newConfig);
        }

        string IServiceConfigProvider.GetAdminPassword()
        {
            var config = _configurationManager.GetConfiguration();
            return config.AdminPassword;
        }

        /// <summary>
        /// A read-modify-write of the whole config: only the password changes, and the other four
        /// settings are rewritten with their stored values.
        /// </summary>
        void IServiceConfigProvider.SetAdminPassword(string password)
        {
            var config = _configurationManager.GetConfiguration();
            config.AdminPassword = password;
            _configurationManager.SetConfiguration(config);
        }

        #region IDisposable Members

        /// <summary>
        /// Standard ServiceBase dispose: owned components are released only on an explicit dispose,
        /// then the base class cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// This name must match the ServiceName set in ProjectInstaller, or the service control
        /// manager cannot start the registered service with this code.
        /// </summary>
        private void InitializeComponent()
        {
            ServiceName = "Jalnelio";
        }
    }

    /// <summary>
    /// RunInstaller(true) lets the .NET install tooling discover this class and register the
    /// service.
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : System.Configuration.Install.Installer
    {
        private System.ServiceProcess.ServiceProcessInstaller _serviceProcessInstaller;
        private Verifide.ServiceUtils.ServiceInstallerEx _serviceInstaller;
        private System.ComponentModel.Container components = null;

        public ProjectInstaller()
        {
            // Must come first, because the installer fields configured below are created inside
            // InitializeComponent.
            InitializeComponent();

            _serviceInstaller.Description = "Служба мониторинга видео-комплексов Пиран-ИТ";
            // Registers restart as the recovery action when the service fails.
            _serviceInstaller.FailureActions.Add(new FailureAction(RecoverAction.Restart, 0));
            _serviceInstaller.StartOnInstall = true;
            _serviceInstaller.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            _serviceInstaller.FailCountResetTime = 0;
        }

        #region IDisposable Members

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (components != null) components.Dispose();
            base.Dispose(disposing);
        }

        #endregion IDisposable Members

        #region InitializeComponent
		
        /// <summary>
        /// The process runs under LocalSystem, so the username and password are left null. Both
        /// installers are added to Installers so that the tooling runs them.
        /// </summary>
        private void InitializeComponent()
        {
            _serviceProcessInstaller = new ServiceProcessInstaller();
            _serviceInstaller = new ServiceInstallerEx();
			
            _serviceProcessInstaller.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            _serviceProcessInstaller.Password = null;
            _serviceProcessInstaller.Username = null;
            _serviceInstaller.ServiceName = "Jalnelio";

            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
																					  this._serviceProcessInstaller,
																					  this._serviceInstaller});
        }
        #endregion InitializeComponent
    }

    static class ServiceProgram
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            
            // Constructing the service already creates the folders and the config file.
            // ServiceBase.Run then blocks until the service stops, and OnDebug is not used on this
            // path.
            ServiceBase.Run(new SynenorComplexService());
        }
    }


}
