/*
 * Exposes the service's HTTP/JSON API. The constructor builds an HttpServer, copies six providers
 * out of ClientManagerProviders and registers all routes through five Initialize methods; after
 * that, Start and Stop only start and stop listening. Handlers read query parameters or a JSON
 * body. Body handlers share one sequence: deserialize, turn parse failures into a Confirmation
 * with IsSuccess false, pass some strings through ToLiteral, call the model's Validate, then hand
 * a business model to a provider or controller and report its outcome. Every JSON reply goes
 * through JsonCamelCase, and Basic authentication checks against the stored admin password are
 * registered for the admin paths.
 */
using Newtonsoft.Json;
using MideTec.BusinessLogic.Enums;
using MideTec.BusinessLogic.Interfaces;
using MideTec.BusinessLogic.Models;
using MideTec.ClientManager.ApiModels;
using MideTec.ClientManager.ApiModels.Admin;
using MideTec.ClientManager.ApiModels.VideoComplex;
using MideTec.ClientManager.Validation;
using MideTec.HttpServer;
using MideTec.LogAnalyzer;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;

namespace MideTec.ClientManager
{
    // Класс, предоставляющий API для взаимодействия с клиентом
    public class ClientManager
    {
        /// <summary>
        /// The server and the providers below are assigned once in the constructor and then read by
        /// the route lambdas on every request; no handler reassigns them, so they act as state
        /// shared by all routes.
        /// </summary>
        private HttpServer.HttpServer _httpServer;
        private IObservableObjectProvider _observableObjectProvider;
        private IVideoComplexProvider _videoComplexProvider;
        private ILogProvider _logProvider;
        private IVideoComplexStateProvider _videoComplexStateProvider;
        private IVideoComplexController _videoComplexController;
        private IServiceConfigProvider _serviceConfigProvider;
        /// <summary>
        /// host and port go only to the HttpServer constructor. providers is read property by
        /// property, so a null providers throws NullReferenceException at the first read, while a
        /// null provider inside it only fails when a route first uses it.
        /// </summary>
        public ClientManager(ClientManagerProviders providers, string host, int port)
        {
            // The server is created here but not listening; requests are served only after Start
            // calls Listen, by which time InitializeApi has registered the routes.
            _httpServer = new HttpServer.HttpServer(host, port);
            // "static" is registered before any API route; the admin page handlers below
            // separately read index.html from a folder of the same name under the application base
            // directory.
            _httpServer.Static("static");
            _observableObjectProvider = providers.ObservableObjectProvider;
            _videoComplexProvider = providers.VideoComplexProvider;
            _logProvider = providers.LogProvider;
            _videoComplexStateProvider = providers.VideoComplexStateProvider;
            _videoComplexController = providers.VideoComplexController;
            _serviceConfigProvider = providers.ServiceConfigProvider;
            // Routes are registered last, after every provider field is assigned; the lambdas
            // capture this instance and read the fields at request time, not at registration.
            InitializeApi();
        }

        // Инициализация API сервиса
        private void InitializeApi()
        {
            // Each group registers its routes under its own path prefix: object/, complex/, log/,
            // state/ and admin/.
            InitializeObjectApi();
            InitializeComplexApi();
            InitializeLogApi();
            InitializeStateApi();
            InitializeAdminApi();
        }

        // Запуск сервиса
        public void Start()
        {
            // Only starts listening; the routes were already registered in the constructor, so
            // nothing else has to run first.
            _httpServer.Listen();
        }

        // Остановка сервиса
        public void Stop()
        {
            // Only the HTTP server is stopped; no provider is notified or disposed here.
            _httpServer.Stop();
        }

        // Сереализация объекта в json
        private string JsonCamelCase(object data)
        {
            // Indented output with CamelCasePropertyNamesContractResolver, so a property
            // VideoComplexName is written as "videoComplexName". A null argument produces the JSON
            // literal null, which the analytics route sends as its empty reply. Request bodies
            // elsewhere are read with default settings, whose property matching is
            // case-insensitive, so camelCase names bind back.
            return JsonConvert.SerializeObject(data, Formatting.Indented, new Newtonsoft.Json.JsonSerializerSettings
            {
                ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver()
            });
        }

        // Инициализация API для работы с объектами
        private void InitializeObjectApi()
        {
            // Получить объекты
            _httpServer.Get("object/", (request, response) =>
            {
                // QueryParameters is a NameValueCollection, so Get returns null when id is absent
                // and joins repeated values with commas. For example, "?id=1&id=2" yields "1,2",
                // which fails int.TryParse below and ends in status 400.
                var idString = request.QueryParameters.Get("id");
                // Если id не указан, вернуть все объекты
                if (string.IsNullOrEmpty(idString))
                {
                    // An absent id and an empty one ("?id=") both reach this branch and list every
                    // object.
                    var observableObjects = _observableObjectProvider.SelectAll();
                    response.SendJson(JsonCamelCase(observableObjects));
                }
                // Если id указан и он корректный, вернуть объект с данным id
                else if (int.TryParse(idString, out int id))
                {
                    // The provider's result is serialized exactly as returned; what an unknown id
                    // produces is up to SelectById.
                    var observableObject = _observableObjectProvider.SelectById(id);
                    response.SendJson(JsonCamelCase(observableObject));
                }
                // Если id указан, но в неверном формате, вернуть Bad Request
                else
                {
                    // A present but non-integer id gets status 400 with an empty body, unlike
                    // create and remove, which report problems inside a Confirmation.
                    response.StatusCode = (int)HttpStatusCode.BadRequest;
                    response.Send(string.Empty);
                }
            });

            // Создать объект
            _httpServer.Post("object/create/", (request, response) =>
            {
                // The raw body is deserialized with default Newtonsoft settings. The initial new
                // ObservableObject is either replaced by the deserialized value or never used,
                // because each catch returns.
                var reqBody = request.Body;
                ApiModels.ObservableObject inputObject = new ApiModels.ObservableObject();
                // Преобразовать json-строку в объект класса, иначе вернуть соответсвующее сообщение
                try
                {
                    // Malformed JSON text raises JsonReaderException, and well-formed JSON of the
                    // wrong shape, such as an array, raises JsonSerializationException. A body of
                    // just null deserializes to null and the throw below sends it into the
                    // JsonSerializationException branch, so all three cases end with the same
                    // error reply.
                    inputObject = JsonConvert.DeserializeObject<ApiModels.ObservableObject>(reqBody);
                    // Если json-строка не соответсвует формату класса
                    if (inputObject == null)
                        throw new JsonSerializationException();
                }
                // Если неверный формат объекта
                catch (JsonSerializationException)
                {
                    // Both catches build the same Confirmation and return before validation, so
                    // inputObject is never used after a parse failure.
                    var confirmation = new Confirmation
                    {
                        IsSuccess = false,
                        Errors = new List<string> { "Неверный формат объекта." }
                    };
                    response.SendJson(JsonCamelCase(confirmation));
                    return;
                }
                // Если пустая или отсутсвует обязательная часть объекта
                catch (JsonReaderException)
                {
                    var confirmation = new Confirmation
                    {
                        IsSuccess = false,
                        Errors = new List<string> { "Неверный формат объекта." }
                    };
                    response.SendJson(JsonCamelCase(confirmation));
                    return;
                }
                // Валидация объекта
                inputObject.Name = Extensions.StringExtensions.ToLiteral(inputObject.Name);
                // Name has already passed through ToLiteral, so Validate checks the converted
                // value and that value is what gets stored. Validation errors are forwarded
                // unchanged in Errors.
                ValidationResult validationResult = inputObject.Validate();
                if (!validationResult.IsValid)
                {
                    Confirmation confirmation = new Confirmation
                    {
                        IsSuccess = false,
                        Errors = validationResult.Errors
                    };
                    response.SendJson(JsonCamelCase(confirmation));
                    return;
                }
                // Сохранение объекта
                var observableObject = new ObservableObjectInfo
                {
                    Name = inputObject.Name
                };
                // Создание объекта в БД
                _observableObjectProvider.Create(observableObject);
                // Only Name was copied into ObservableObjectInfo, so any Id in the body is ignored
                // on create. Success is reported once Create returns; unlike the complex route, no
                // result of Create is inspected.
                Confirmation ok = new Confirmation
                {
                    IsSuccess = true
                };
                response.SendJson(JsonCamelCase(ok));
            });

            // Удалить объект
            _httpServer.Get("object/remove/", (request, response) =>
            {
                // Removal is a GET keyed by the id query parameter. A missing and a non-integer id
                // both land in the final else with one message. A parsed id goes to Remove, and a
                // false return becomes a failure Confirmation.
                if (int.TryParse(request.QueryParameters.Get("id"), out int id))
                {
                    // Если объект успешно удален
                    if (_observableObjectProvider.Remove(id))
                    {
                        var ok = new Confirmation { IsSuccess = true };
                        response.SendJson(JsonCamelCase(ok));
                    }
                    else
                    {
                        var bad = new Confirmation { IsSuccess = false, Errors = new List<string> { "Не удалось удалить объект." } };
                        response.SendJson(JsonCamelCase(bad));
                    }
                }
                else
                {
                    // Reached for an absent id and for a non-numeric one alike, such as "?id=x".
                    var bad = new Confirmation { IsSuccess = false, Errors = new List<string> { "Не указан параметр id." } };
                    response.SendJson(JsonCamelCase(bad));
                }
            });

            // Обновить объект
            _httpServer.Post("object/update/", (request, response) =>
            {
                // Same parse pattern as create; here the body also carries Id, which selects the
                // object to update.
                var reqBody = request.Body;
                ApiModels.ObservableObject inputObject = new ApiModels.ObservableObject();
                // Преобразовать json-строку в объект класса, иначе вернуть соответсвующее сообщение
                try
                {
                    inputObject = JsonConvert.DeserializeObject<ApiModels.ObservableObject>(reqBody);
                    // Если json-строка не соответсвует формату класса
                    if (inputObject == null)
                        throw new JsonSerializationException();
                }
                // Если неверный формат объекта
                catch (JsonSerializationException)
                {
                    Confirmation bad = new Confirmation
                    {
                        IsSuccess = false,
                        Errors = new List<string> { "Неверный формат объекта" }
                    };
                    response.SendJson(JsonCamelCase(bad));
                    return;
                }
                // Если пустая или отсутсвует обязательная часть объекта
                catch (JsonReaderException)
                {
                    Confirmation bad = new Confirmation
                    {
                        IsSuccess = false,
                        Errors = new List<string> { "Неверный формат объекта." }
                    };
                    response.SendJson(JsonCamelCase(bad));
                    return;
                }
                // Валидация объекта
                inputObject.Name = Extensions.StringExtensions.ToLiteral(inputObject.Name);
                ValidationResult validationResult = inputObject.Validate();
                if (!validationResult.IsValid)
                {
                    Confirmation confirmation = new Confirmation
                    {
                        IsSuccess = false,
                        Errors = validationResult.Errors
                    };
                    response.SendJson(JsonCamelCase(confirmation));
                    return;
                }
                // Обновление объекта
                var observableObject = new ObservableObjectInfo
                {
                    Id = inputObject.Id,
                    Name = inputObject.Name
                };
                // Only Id and the converted Name are sent. A false return from Update, whatever
                // the provider's reason, produces the generic failure message.
                if (_observableObjectProvider.Update(observableObject))
                {
                    Confirmation ok = new Confirmation
                    {
                        IsSuccess = true
                    };
                    response.SendJson(JsonCamelCase(ok));
                }
                else
                {
                    Confirmation bad = new Confirmation
                    {
                        IsSuccess = false,
                        Errors = new List<string> { "Не удалось обновить объект" }
                    };
                    response.SendJson(JsonCamelCase(bad));
                }
            });
        }


        // Инициализация API для работы с видеокомплексами
        private void InitializeComplexApi()
        {
            // Получить видеокомплексы
            _httpServer.Get("complex/", (request, response) =>
            {
                // Same three-way id handling as object/: an absent or empty id lists all
                // complexes, an integer selects one, and anything else gets status 400.
                var idString = request.QueryParameters.Get("id");
                // Если id не указан, вернуть все видеокомплексы
                if (string.IsNullOrEmpty(idString))
                {
                    var videoComplexes = _videoComplexProvider.SelectAll();
                    response.SendJson(JsonCamelCase(videoComplexes));
                }
                // Если id указан и он корректный, вернуть видеокомплекс с данным id
                else if (int.TryParse(idString, out int id))
                {
                    var videoComplex = _videoComplexProvider.SelectById(id);
                    response.SendJson(JsonCamelCase(videoComplex));
                }
                // Если id указан, но в неверном формате, вернуть Bad Request
                else
                {
                    response.StatusCode = (int)HttpStatusCode.BadRequest;
                    response.Send(string.Empty);
                }
            });

            // Удалить видеокомплекс
            _httpServer.Get("complex/remove/", (request, response) =>
            {
                // Removal is a GET with id. A failed Remove and an unusable id give different
                // messages, both with IsSuccess false.
                if (int.TryParse(request.QueryParameters.Get("id"), out int id))
                {
                    // Если видеокомплекс успешно удален
                    if (_videoComplexProvider.Remove(id))
                    {
                        var ok = new Confirmation { IsSuccess = true };
                        response.SendJson(JsonCamelCase(ok));
                    }
                    else
                    {
                        var bad = new Confirmation { IsSuccess = false, Errors = new List<string> { "Не удалось удалить видеокомплекс" } };
                        response.SendJson(JsonCamelCase(bad));
                    }
                }
                else
                {
                    var bad = new Confirmation { IsSuccess = false, Errors = new List<string> { "Не указан параметр id" } };
                    response.SendJson(JsonCamelCase(bad));
                }
            });

            // Создать видеокомплекс
            _httpServer.Post("complex/create/", (request, response) =>
            {
                // CreateModel carries fields for both complex models; ModelId below decides which
                // of them are converted and stored.
                var reqBody = request.Body;
                CreateModel inputObject = new CreateModel();
                // Преобразовать json-строку в объект класса, иначе вернуть соответсвующее сообщение
                try
                {
                    inputObject = JsonConvert.DeserializeObject<CreateModel>(reqBody);
                    // Если json-строка не соответсвует формату класса
                    if (inputObject == null)
                        throw new JsonSerializationException();
                }
                // Если неверный формат объекта
                catch (JsonSerializationException)
                {
                    var confirmation = new Confirmation
                    {
                        IsSuccess = false,
                        Errors = new List<string> { "Неверный формат объекта." }
                    };
                    response.SendJson(JsonCamelCase(confirmation));
                    return;
                }
                // Если пустая или отсутсвует обязательная часть объекта
                catch (JsonReaderException)
                {
                    var confirmation = new Confirmation
                    {
                        IsSuccess = false,
                        Errors = new List<string> { "Неверный формат объекта." }
                    };
                    response.SendJson(JsonCamelCase(confirmation));
                    return;
                }

                // ModelId is a nullable int, so a missing modelId matches no case and falls to
                // default. The switch chooses which strings go through ToLiteral before
                // validation. Synenor converts ControllerIp, CameraIp and Name. BSP leaves
                // ControllerIp alone because the BSP record built below has no ControllerIp.
                switch (inputObject.ModelId)
                {
                    case (int)VideoComplexModels.Synenor:
                        inputObject.ControllerIp = Extensions.StringExtensions.ToLiteral(inputObject.ControllerIp);
                        inputObject.CameraIp = Extensions.StringExtensions.ToLiteral(inputObject.CameraIp);
                        inputObject.Name = Extensions.StringExtensions.ToLiteral(inputObject.Name);
                        break;
                    case (int)VideoComplexModels.BSP:
                        inputObject.CameraIp = Extensions.StringExtensions.ToLiteral(inputObject.CameraIp);
                        inputObject.Name = Extensions.StringExtensions.ToLiteral(inputObject.Name);
                        break;
                    // ModelId is overwritten in this branch, so after the switch it holds either
                    // the BSP or the Synenor value and the .Value reads below never see null. For
                    // example, modelId 99 is converted like Synenor and stored as a Synenor
                    // complex.
                    default:
                        inputObject.ControllerIp = Extensions.StringExtensions.ToLiteral(inputObject.ControllerIp);
                        inputObject.CameraIp = Extensions.StringExtensions.ToLiteral(inputObject.CameraIp);
                        inputObject.Name = Extensions.StringExtensions.ToLiteral(inputObject.Name);
                        // Если модель не указана или неизвестна, она считается как Synenor
                        inputObject.ModelId = (int)VideoComplexModels.Synenor;
                        break;
                }
                // Валидация объекта
                ValidationResult validationResult = inputObject.Validate();

                // Validation runs after the ModelId rewrite, so Validate sees the final model id
                // rather than the client's value.
                if (!validationResult.IsValid)
                {
                    var confirmation = new Confirmation
                    {
                        IsSuccess = false,
                        Errors = validationResult.Errors
                    };
                    response.SendJson(JsonCamelCase(confirmation));
                    return;
                }

                // Сохранение объекта          
                VideoComplexInfo videoComplex;
                // Only BSP has its own record type; because ModelId was already rewritten, default
                // here always means Synenor. ObjectParentId.Value throws InvalidOperationException
                // if it is still null, so a missing parent id has to be rejected by Validate
                // before this point.
                switch (inputObject.ModelId)
                {
                    case (int)VideoComplexModels.BSP:
                        // The BSP record takes no ControllerIp, so a controllerIp sent for a BSP
                        // complex is dropped.
                        videoComplex = new BSPComplexInfo
                        {
                            CameraIp = inputObject.CameraIp,
                            Name = inputObject.Name,
                            ObjectParentId = inputObject.ObjectParentId.Value,
                            ModelId = inputObject.ModelId.Value
                        };
                        break;
                    default:
                        // Synenor records copy both the camera and the controller address.
                        videoComplex = new SynenorComplexInfo
                        {
                            CameraIp = inputObject.CameraIp,
                            ControllerIp = inputObject.ControllerIp,
                            Name = inputObject.Name,
                            ObjectParentId = inputObject.ObjectParentId.Value,
                            ModelId = inputObject.ModelId.Value
                        };
                        break;
                }
                
                // Create's bool is the only success signal; false gives a generic message with no
                // detail from the provider.
                if (_videoComplexProvider.Create(videoComplex))
                {
                    var ok = new Confirmation
                    {
                        IsSuccess = true
                    };
                    response.SendJson(JsonCamelCase(ok));
                }
                else
                {
                    var bad = new Confirmation
                    {
                        IsSuccess = false,
                        Errors = new List<string>
                            {
                                "Не удалось добавить видеокомплекс"
                            }
                    };
                    response.SendJson(JsonCamelCase(bad));
                }
            });

            // Обновить видеокомплекс
            _httpServer.Post("complex/update/", (request, response) =>
            {
                // UpdateModel carries the Id of the complex to change; this route copies no
                // ObjectParentId, so an update never moves a complex to another object.
                var reqBody = request.Body;
                UpdateModel inputObject = new UpdateModel();
                // Преобразовать json-строку в объект класса, иначе вернуть соответсвующее сообщение
                try
                {
                    inputObject = JsonConvert.DeserializeObject<UpdateModel>(reqBody);
                    // Если json-строка не соответсвует формату класса
                    if (inputObject == null)
                        throw new JsonSerializationException();
                }
                // Если неверный формат объекта
                catch (JsonSerializationException)
                {
                    var confirmation = new Confirmation
                    {
                        IsSuccess = false,
                        Errors = new List<string> { "Неверный формат объекта." }
                    };
                    response.SendJson(JsonCamelCase(confirmation));
                    return;
                }
                // Если пустая или отсутсвует обязательная часть объекта
                catch (JsonReaderException)
                {
                    var confirmation = new Confirmation
                    {
                        IsSuccess = false,
                        Errors = new List<string> { "Неверный формат объекта." }
                    };
                    response.SendJson(JsonCamelCase(confirmation));
                    return;
                }

                // Only Name goes through ToLiteral here; CameraIp and ControllerIp are validated
                // and stored as received, unlike on create.
                inputObject.Name = Extensions.StringExtensions.ToLiteral(inputObject.Name);

                // Валидация объекта
                ValidationResult validationResult = inputObject.Validate();
                if (!validationResult.IsValid)
                {
                    var confirmation = new Confirmation
                    {
                        IsSuccess = false,
                        Errors = validationResult.Errors
                    };
                    response.SendJson(JsonCamelCase(confirmation));
                    return;
                }

                // Сохранение объекта          
                VideoComplexInfo videoComplex;
                // Update does not rewrite ModelId, so any value other than BSP, including an
                // unknown one, builds a SynenorComplexInfo and its ModelId is copied as given.
                switch (inputObject.ModelId)
                {
                    case (int)VideoComplexModels.BSP:
                        videoComplex = new BSPComplexInfo
                        {
                            Id = inputObject.Id,
                            CameraIp = inputObject.CameraIp,
                            Name = inputObject.Name,
                            ModelId = inputObject.ModelId.Value
                        };
                        break;
                    default:
                        // ControllerGateway and ControllerNetMask get empty strings only to
                        // complete the record; the controller's network settings are changed
                        // through complex/setNetParams/.
                        videoComplex = new SynenorComplexInfo
                        {
                            Id = inputObject.Id,
                            Name = inputObject.Name,
                            CameraIp = inputObject.CameraIp,
                            ControllerIp = inputObject.ControllerIp,
                            ControllerGateway = string.Empty, // Значения не важны, км не будет в них ничего записывать
                            ControllerNetMask = string.Empty,
                            ModelId = inputObject.ModelId.Value
                        };
                        break;
                }

                // A false return from Update becomes one generic failure message.
                if (_videoComplexProvider.Update(videoComplex))
                {
                    var ok = new Confirmation
                    {
                        IsSuccess = true
                    };
                    response.SendJson(JsonCamelCase(ok));
                }
                else
                {
                    var bad = new Confirmation
                    {
                        IsSuccess = false,
                        Errors = new List<string>
                            {
                                "Не удалось обновить видеокомплекс."
                            }
                    };
                    response.SendJson(JsonCamelCase(bad));
                }
            });

            //Обнолвение видеокамеры
            _httpServer.Get("complex/cameraReload/", (request, response) =>
            {
                // Если id указан и он корректный
                if (int.TryParse(request.QueryParameters.Get("id"), out int id)) 
                {
                    // ReloadCamera returns a plain bool, so no controller error text is available;
                    // a fixed message is used and IsSuccess is copied from the same bool.
                    var result = _videoComplexController.ReloadCamera(id);
                    if (!result)
                    {
                        var badConfirmation = new Confirmation
                        {
                            IsSuccess = result,
                            Errors = new List<string> { "Не удалось перезагрузить камеру." }
                        };
                        response.SendJson(JsonCamelCase(badConfirmation));
                    }
                    else
                    {
                        // On success Errors still holds an informational message, so clients must
                        // decide by IsSuccess, not by whether Errors is empty.
                        var okConfirmation = new Confirmation
                        {
                            IsSuccess = result,
                            Errors = new List<string> { "Камера перезагружена." }
                        };
                        response.SendJson(JsonCamelCase(okConfirmation));
                    }
                }
                // Если id указан, но в неверном формате, вернуть  ошибку
                else
                {
                    // This branch covers an absent id as well as a malformed one.
                    var badConfirmation = new Confirmation
                    {
                        IsSuccess = false,
                        Errors = new List<string> { "Не указан id видеокомплекса." }
                    };
                    response.SendJson(JsonCamelCase(badConfirmation));
                }
            });

            //Установка сетевых параметров для контроллера
            _httpServer.Post("complex/setNetParams/", (request, response) =>
            {
                // Same parse pattern as the other body routes; the body names the complex by Id
                // and carries Ip, Mask and Gateway strings.
                var reqBody = request.Body;
                ControllerNetParameters inputParameters = new ControllerNetParameters();
                // Преобразовать json-строку в объект класса, иначе вернуть соответсвующее сообщение
                try
                {
                    inputParameters = JsonConvert.DeserializeObject<ControllerNetParameters>(reqBody);
                    // Если json-строка не соответсвует формату класса
                    if (inputParameters == null)
                        throw new JsonSerializationException();
                }
                // Если неверный формат объекта
                catch (JsonSerializationException)
                {
                    var confirmation = new Confirmation
                    {
                        IsSuccess = false,
                        Errors = new List<string> { "Неверный формат объекта" }
                    };
                    response.SendJson(JsonCamelCase(confirmation));
                    return;
                }
                // Если пустая или отсутсвует обязательная часть объекта
                catch (JsonReaderException)
                {
                    var confirmation = new Confirmation
                    {
                        IsSuccess = false,
                        Errors = new List<string> { "Неверный формат объекта." }
                    };
                    response.SendJson(JsonCamelCase(confirmation));
                    return;
                }

                // All three address strings go through ToLiteral before Validate, so validation
                // checks the converted values, which are the ones sent to the controller.
                inputParameters.Gateway = Extensions.StringExtensions.ToLiteral(inputParameters.Gateway);
                inputParameters.Ip = Extensions.StringExtensions.ToLiteral(inputParameters.Ip);
                inputParameters.Mask = Extensions.StringExtensions.ToLiteral(inputParameters.Mask);
                // Валидация объекта
                ValidationResult validationResult = inputParameters.Validate();
                if (!validationResult.IsValid)
                {
                    var confirmation = new Confirmation
                    {
                        IsSuccess = false,
                        Errors = validationResult.Errors
                    };
                    response.SendJson(JsonCamelCase(confirmation));
                    return;
                }

                // The arguments go in the order id, ip, mask, gateway, not the gateway-first order
                // of the ToLiteral lines above. This call must match SetControllerNetParameters'
                // parameter order. On failure the controller's Error text is passed to the client.
                var controllerResult = _videoComplexController.SetControllerNetParameters(inputParameters.Id, inputParameters.Ip ,inputParameters.Mask, inputParameters.Gateway);
                if (controllerResult.IsSuccess)
                {
                    var ok = new Confirmation
                    {
                        IsSuccess = true
                    };
                    response.SendJson(JsonCamelCase(ok));
                }
                else
                {
                    var bad = new Confirmation
                    {
                        IsSuccess = false,
                        Errors = new List<string>
                            {
                                controllerResult.Error
                            }
                    };
                    response.SendJson(JsonCamelCase(bad));
                }
            });
            // Получение перечня моделей видеокомплексов
            _httpServer.Get("complex/models/", (request, response) =>
            {                
                // Takes no parameters; the provider's model list is serialized as returned.
                var models = _videoComplexProvider.GetVideoComplexModels();
                response.SendJson(JsonCamelCase(models));
            });

            //Включение стеклоочистителя на видеокомплексе
            _httpServer.Get("complex/screenWiper/", (request, response) =>
            {
                // Если id указан и он корректный
                if (int.TryParse(request.QueryParameters.Get("id"), out int id)) 
                {
                    // Unlike ReloadCamera, ScreenWiper returns an object with IsSuccess and Error,
                    // so a failure reply carries the controller's own message.
                    var result = _videoComplexController.ScreenWiper(id);
                    if (!result.IsSuccess)
                    {
                        var badConfirmation = new Confirmation
                        {
                            IsSuccess = false,
                            Errors = new List<string> { result.Error }
                        };
                        response.SendJson(JsonCamelCase(badConfirmation));
                    }
                    else
                    {
                        // As with camera reload, success also puts a message into Errors.
                        var okConfirmation = new Confirmation
                        {
                            IsSuccess = true,
                            Errors = new List<string> { "Стеклоочиститель включен." }
                        };
                        response.SendJson(JsonCamelCase(okConfirmation));
                    }
                }
                // Если id указан, но в неверном формате, вернуть  ошибку
                else
                {
                    var badConfirmation = new Confirmation
                    {
                        IsSuccess = false,
                        Errors = new List<string> { "Не указан id видеокомплекса." }
                    };
                    response.SendJson(JsonCamelCase(badConfirmation));
                }
            });

            // Switches a complex's light. The body is a SwitchLightModel whose Id and LightOn are
            // nullable and are read with .Value after validation.
            _httpServer.Post("complex/switchLight/", (request, response) =>
            {
                var reqBody = request.Body;
                SwitchLightModel inputParameters = new SwitchLightModel();
                // Преобразовать json-строку в объект класса, иначе вернуть соответсвующее сообщение
                try
                {
                    inputParameters = JsonConvert.DeserializeObject<SwitchLightModel>(reqBody);
                    // Если json-строка не соответсвует формату класса
                    if (inputParameters == null)
                        throw new JsonSerializationException();
                }
                // Если неверный формат объекта
                catch (JsonSerializationException)
                {
                    var confirmation = new Confirmation
                    {
                        IsSuccess = false,
                        Errors = new List<string> { "Неверный формат объекта" }
                    };
                    response.SendJson(JsonCamelCase(confirmation));
                    return;
                }
                // Если пустая или отсутсвует обязательная часть объекта
                catch (JsonReaderException)
                {
                    var confirmation = new Confirmation
                    {
                        IsSuccess = false,
                        Errors = new List<string> { "Неверный формат объекта." }
                    };
                    response.SendJson(JsonCamelCase(confirmation));
                    return;
                }
                // Валидация объекта
                ValidationResult validationResult = inputParameters.Validate();
                if (!validationResult.IsValid)
                {
                    var confirmation = new Confirmation
                    {
                        IsSuccess = false,
                        Errors = validationResult.Errors
                    };
                    response.SendJson(JsonCamelCase(confirmation));
                    return;
                }

                // Id.Value and LightOn.Value throw InvalidOperationException if either is null, so
                // Validate must reject missing values before this call. On failure the
                // controller's Error text is returned.
                var controllerResult = _videoComplexController.SwitchLight(inputParameters.Id.Value, inputParameters.LightOn.Value);
                if (controllerResult.IsSuccess)
                {
                    var ok = new Confirmation
                    {
                        IsSuccess = true
                    };
                    response.SendJson(JsonCamelCase(ok));
                }
                else
                {
                    var bad = new Confirmation
                    {
                        IsSuccess = false,
                        Errors = new List<string>
                            {
                                controllerResult.Error
                            }
                    };
                    response.SendJson(JsonCamelCase(bad));
                }
            });

            // Sets a BSP camera mode from a SwitchCameraMode body whose cameraMode field is a
            // nullable int.
            _httpServer.Post("complex/switchCameraMode/", (request, response) =>
            {
                var reqBody = request.Body;
                SwitchCameraMode inputParameters = new SwitchCameraMode();
                // Преобразовать json-строку в объект класса, иначе вернуть соответсвующее сообщение
                try
                {
                    inputParameters = JsonConvert.DeserializeObject<SwitchCameraMode>(reqBody);
                    // Если json-строка не соответсвует формату класса
                    if (inputParameters == null)
                        throw new JsonSerializationException();
                }
                // Если неверный формат объекта
                catch (JsonSerializationException)
                {
                    var confirmation = new Confirmation
                    {
                        IsSuccess = false,
                        Errors = new List<string> { "Неверный формат объекта" }
                    };
                    response.SendJson(JsonCamelCase(confirmation));
                    return;
                }
                // Если пустая или отсутсвует обязательная часть объекта
                catch (JsonReaderException)
                {
                    var confirmation = new Confirmation
                    {
                        IsSuccess = false,
                        Errors = new List<string> { "Неверный формат объекта." }
                    };
                    response.SendJson(JsonCamelCase(confirmation));
                    return;
                }
                // Валидация объекта
                ValidationResult validationResult = inputParameters.Validate();
                if (!validationResult.IsValid)
                {
                    var confirmation = new Confirmation
                    {
                        IsSuccess = false,
                        Errors = validationResult.Errors
                    };
                    response.SendJson(JsonCamelCase(confirmation));
                    return;
                }

                // The integer is cast straight to BSPCameraMode, and a C# enum cast does not check
                // that the number is a defined member, so the client's numbers must match that
                // enum's values. As in the light route, both .Value reads depend on Validate
                // having rejected nulls.
                var controllerResult = _videoComplexController.CameraMode(inputParameters.Id.Value, (BSPCameraMode)inputParameters.cameraMode.Value);
                if (controllerResult.IsSuccess)
                {
                    var ok = new Confirmation
                    {
                        IsSuccess = true
                    };
                    response.SendJson(JsonCamelCase(ok));
                }
                else
                {
                    var bad = new Confirmation
                    {
                        IsSuccess = false,
                        Errors = new List<string>
                            {
                                controllerResult.Error
                            }
                    };
                    response.SendJson(JsonCamelCase(bad));
                }
            });
        }

        // Инициализация API для работы с логированием
        private void InitializeLogApi()
        {
            // Получить логи
            _httpServer.Get("log/", (request, response) =>
            {
                // All five parameters are read up front. The if-chain below picks the first
                // combination that parses, in this order: complex with date, complex with range,
                // object with date, object with range.
                var idString = request.QueryParameters.Get("id");
                var dateString = request.QueryParameters.Get("date");
                var dateFromString = request.QueryParameters.Get("dateFrom");
                var dateToString = request.QueryParameters.Get("dateTo");
                var objectIdString = request.QueryParameters.Get("objectId");

                // Логи видеокомплекса за дату
                if (int.TryParse(idString, out int id) && DateTime.TryParse(dateString, out DateTime date))
                {
                    // A query with id, date, dateFrom and dateTo is served by this single-day
                    // branch because it is tested first. An id together with an objectId always
                    // selects by complex. DateTime.TryParse uses the current culture, so the
                    // accepted date formats depend on the server's settings.
                    var logs = _logProvider
                        .GetLogsByComplex(id, date)
                        .Select(log => new ApiModels.Log
                        {
                            Date = log.Date,
                            Message = log.Message,
                            ObservableObjectName = log.ObjectName,
                            VideoComplexName = log.ComplexName
                        })
                        .ToList();

                    response.SendJson(JsonCamelCase(logs));
                }
                else if (int.TryParse(idString, out id) &&
                   DateTime.TryParse(dateFromString, out DateTime dateFrom) &&
                   DateTime.TryParse(dateToString, out DateTime dateTo))
                {
                    // Reached when id parses but date is absent or unparseable; both range bounds
                    // must parse.
                    var logs = _logProvider
                        .GetLogsByComplex(id, dateFrom, dateTo)
                        .Select(log => new ApiModels.Log
                        {
                            Date = log.Date,
                            Message = log.Message,
                            ObservableObjectName = log.ObjectName,
                            VideoComplexName = log.ComplexName
                        })
                        .ToList();

                    response.SendJson(JsonCamelCase(logs));
                }
                else if (int.TryParse(objectIdString, out int objectId) &&
                    DateTime.TryParse(dateString, out date))
                {
                    // The object branches can only match when id is absent or not an integer. A
                    // valid id with a usable date or range is caught above, and a valid id without
                    // either leaves neither date nor range for these branches to use.
                    var logs = _logProvider
                        .GetLogsByObject(objectId, date)
                        .Select(log => new ApiModels.Log
                        {
                            Date = log.Date,
                            Message = log.Message,
                            ObservableObjectName = log.ObjectName,
                            VideoComplexName = log.ComplexName
                        })
                        .ToList();

                    response.SendJson(JsonCamelCase(logs));
                }
                else if (int.TryParse(objectIdString, out objectId) &&
                   DateTime.TryParse(dateFromString, out dateFrom) &&
                   DateTime.TryParse(dateToString, out dateTo))
                {
                    // Every branch maps the provider's entries the same way, renaming ObjectName
                    // and ComplexName to ObservableObjectName and VideoComplexName.
                    var logs = _logProvider
                        .GetLogsByObject(objectId, dateFrom, dateTo)
                        .Select(log => new ApiModels.Log
                        {
                            Date = log.Date,
                            Message = log.Message,
                            ObservableObjectName = log.ObjectName,
                            VideoComplexName = log.ComplexName
                        })
                        .ToList();

                    response.SendJson(JsonCamelCase(logs));
                }
                else
                {
                    // Any other combination, including no parameters at all, gets IsSuccess false
                    // rather than an HTTP error status.
                    var badConfirmation = new Confirmation
                    {
                        IsSuccess = false,
                        Errors = new List<string> { "Переданы неверные параметры" }
                    };
                    response.SendJson(JsonCamelCase(badConfirmation));
                }
            });

            // Builds an analytics report for a date range over a set of observable objects.
            // dateFrom, dateTo and objectIdList are required; objectIdList is a JSON array in the
            // query, such as "[1,2]".
            _httpServer.Get("log/getAnalyticsReport/", (request, response) =>
            {
                NameValueCollection queryParameters = request.QueryParameters;
                var analyticsParameters = new AnalyticsParameters();

                // Если один из параметров отсутсвует или некорретный
                try
                {
                    // The bare catch covers every failure in these three lines and answers 400
                    // with a text body. That includes bad formats and a missing parameter, since
                    // DateTime.Parse and DeserializeObject both throw on null.
                    analyticsParameters.DateFrom = DateTime.Parse(queryParameters["dateFrom"]);
                    analyticsParameters.DateTo = DateTime.Parse(queryParameters["dateTo"]);
                    analyticsParameters.ObjectIdList = JsonConvert
                        .DeserializeObject<IEnumerable<int>>(queryParameters["objectIdList"]);
                }
                catch
                {
                    response.StatusCode = (int)HttpStatusCode.BadRequest;
                    response.Send("Bad request parameters");
                    return;
                }

                // Equal dates are allowed and give a one-day report; only a dateFrom later than
                // dateTo is rejected.
                if (analyticsParameters.DateFrom > analyticsParameters.DateTo)
                {
                    response.StatusCode = (int)HttpStatusCode.BadRequest;
                    response.Send("The date from parameter can not be greater the date to parameter");
                    return;
                }

                // An empty list such as "[]" returns the JSON literal null rather than an error,
                // the same reply sent when no logs are found.
                if (analyticsParameters.ObjectIdList.Count() == 0)
                {
                    response.SendJson(JsonCamelCase(null));
                    return;
                }

                // Maps object ids to the ids of complexes whose ObjectParentId matches. The query
                // is deferred, so SelectAll runs again for each object id every time complexIds is
                // enumerated: once per day in the loop below and once more for Count. With 3
                // object ids and 5 days that is 18 SelectAll calls when logs are found. A repeated
                // object id repeats its complexes, which are then fetched and counted twice.
                IEnumerable<int> complexIds = analyticsParameters.ObjectIdList
                    .SelectMany(objectId => _videoComplexProvider.SelectAll()
                    .Where(complex => complex.ObjectParentId == objectId))
                    .Select(complex => complex.Id);


                // One ComplexDailyLog is added per complex per day that has at least one entry;
                // complex-days without logs are skipped rather than added empty.
                var dailyLogs = new List<ComplexDailyLog>();
                // day starts at dateFrom, keeping its time of day, and advances by whole days
                // while day <= dateTo. For example, with dateFrom at 10:00 and dateTo at 09:00 two
                // days later, the loop visits two days, because the third step lands at 10:00,
                // past dateTo.
                for (DateTime day = analyticsParameters.DateFrom; day <= analyticsParameters.DateTo; day = day.AddDays(1))
                {
                    foreach (var complexId in complexIds)
                    {
                        // Each call covers one complex and one day, so the number of log queries
                        // is days times complexes.
                        var logs = _logProvider.GetLogsByComplex(complexId, day);

                        // Empty complex-days are dropped here, but totalDays and totalComplexes
                        // below still count them, so the analyzer receives totals that include
                        // days and complexes without logs.
                        if (logs.Count() != 0)
                        {
                            var log = new ComplexDailyLog()
                            {
                                LogEntries = logs
                            };

                            dailyLogs.Add(log);
                        }
                    }
                }

                // If no complex had logs on any day, the reply is the JSON literal null, as for an
                // empty object list.
                if (dailyLogs.Count == 0)
                {
                    response.SendJson(JsonCamelCase(null));
                    return;
                }

                var analyzer = new Analyzer();
                // .Days is the whole-day part of the span, so the count matches the loop above.
                // Dates exactly two days apart give 2 + 1 = 3. With dateFrom at 10:00 and dateTo
                // at 09:00 two days later, the span is 1 day 23 hours, .Days is 1 and totalDays is
                // 2, equal to the two loop iterations.
                var totalDays = (analyticsParameters.DateTo - analyticsParameters.DateFrom).Days + 1;
                // Counts every complex under the requested objects, including those without any
                // logs and duplicates from repeated object ids.
                var totalComplexes = complexIds.Count();
                // A new Analyzer is created per request. dailyLogs holds only non-empty
                // complex-days, while the two totals describe the whole request.
                var report = analyzer.Analyze(dailyLogs, totalComplexes, totalDays);

                response.SendJson(JsonCamelCase(report));
            });
        }

        // Инициализация API для работы с состоянием ВК
        private void InitializeStateApi()
        {
            // Получить состояния ВК
            _httpServer.Get("state/", (request, response) =>
            {
                // Same pattern as object/ and complex/: an absent or empty id lists all states, an
                // integer selects one, and anything else gets 400 with an empty body.
                var idString = request.QueryParameters.Get("id");
                // Если id не указан, вернуть состояния всех ВК
                if (string.IsNullOrEmpty(idString))
                {
                    var videoComplexStates = _videoComplexStateProvider.SelectAll();
                    response.SendJson(JsonCamelCase(videoComplexStates));
                }
                // Если id указан и он корректный, вернуть состояние ВК с данным id
                else if (int.TryParse(idString, out int id))
                {
                    var videoComplexState = _videoComplexStateProvider.SelectById(id);
                    response.SendJson(JsonCamelCase(videoComplexState));
                }
                // Если id указан, но в неверном формате, вернуть Bad Request
                else
                {
                    response.StatusCode = (int)HttpStatusCode.BadRequest;
                    response.Send(string.Empty);
                }
            });
        }
        // Инициализация API администрирования
        private void InitializeAdminApi()
        {
            // Включить запрос авторизации на все пути из admin
            _httpServer.BasicAuth("admin/", (userName, password) =>
            {
                // The password is fetched from the config provider on every authentication, so a
                // change made through admin/setPassword/ applies from the next request without a
                // restart. The user name must be exactly "admin".
                var adminPassword = _serviceConfigProvider.GetAdminPassword();
                return userName == "admin" && password == adminPassword;
            });
            
            // The same check is repeated for each admin page path besides admin/. The five lambdas
            // are identical, so changing the rule means changing each of them.
            _httpServer.BasicAuth("admin/app/", (userName, password) =>
            {
                var adminPassword = _serviceConfigProvider.GetAdminPassword();
                return userName == "admin" && password == adminPassword;
            });
            _httpServer.BasicAuth("admin/config/", (userName, password) =>
            {
                var adminPassword = _serviceConfigProvider.GetAdminPassword();
                return userName == "admin" && password == adminPassword;
            });
            _httpServer.BasicAuth("admin/statistics/", (userName, password) =>
            {
                var adminPassword = _serviceConfigProvider.GetAdminPassword();
                return userName == "admin" && password == adminPassword;
            });
            _httpServer.BasicAuth("admin/changepass/", (userName, password) =>
            {
                var adminPassword = _serviceConfigProvider.GetAdminPassword();
                return userName == "admin" && password == adminPassword;
            });
            // Each of the five page routes returns the same index.html from the static folder, so
            // the same page is served at every one of these paths.
            _httpServer.Get("admin/", (request, response) =>
            {
                // The folder is located from AppDomain.CurrentDomain.BaseDirectory rather than the
                // working directory, so the result does not depend on where the process was
                // started.
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "static");
                string fullPath = Path.Combine(path, "index.html");
                // The file is read on every request, so edits to index.html show without a
                // restart; File.ReadAllText throws if the file is missing.
                string pageContent = File.ReadAllText(fullPath);
                response.ContentType = "text/html";
                response.Send(pageContent);
            });
            _httpServer.Get("admin/app/", (request, response) =>
            {
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "static");
                string fullPath = Path.Combine(path, "index.html");
                string pageContent = File.ReadAllText(fullPath);
                response.ContentType = "text/html";
                response.Send(pageContent);
            });
            _httpServer.Get("admin/config/", (request, response) =>
            {
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "static");
                string fullPath = Path.Combine(path, "index.html");
                string pageContent = File.ReadAllText(fullPath);
                response.ContentType = "text/html";
                response.Send(pageContent);
            });
            _httpServer.Get("admin/statistics/", (request, response) =>
            {
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "static");
                string fullPath = Path.Combine(path, "index.html");
                string pageContent = File.ReadAllText(fullPath);
                response.ContentType = "text/html";
                response.Send(pageContent);
            });
            _httpServer.Get("admin/changepass/", (request, response) =>
            {
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "static");
                string fullPath = Path.Combine(path, "index.html");
                string pageContent = File.ReadAllText(fullPath);
                response.ContentType = "text/html";
                response.Send(pageContent);
            });

            // Returns the provider's current service configuration, serialized with camelCase
            // names.
            _httpServer.Get("admin/getServerConfig/", (request, response) =>
            {
                var serviceConfig = _serviceConfigProvider.GetServiceConfig();
                response.SendJson(JsonCamelCase(serviceConfig));
            });

            // Stores a new service configuration: HttpHost goes through ToLiteral, then Validate
            // runs, then four fields are copied into ServiceConfig.
            _httpServer.Post("admin/setServerConfig/", (request, response) =>
            {
                var reqBody = request.Body;
                // Starts as null; each catch returns, so past the try it is non-null.
                ServerConfigSaveModel serverConfig = null;

                try
                {
                    // A body of just null deserializes to null and is redirected into the
                    // JsonSerializationException branch, so null and malformed bodies get the same
                    // Confirmation.
                    serverConfig = JsonConvert.DeserializeObject<ServerConfigSaveModel>(reqBody);

                    if (serverConfig == null)
                        throw new JsonSerializationException();
                }
                catch (JsonSerializationException)
                {
                    var confirmation = new Confirmation
                    {
                        IsSuccess = false,
                        Errors = new List<string> { "Неверный формат данных." }
                    };
                    response.SendJson(JsonCamelCase(confirmation));
                    return;
                }
                catch (JsonReaderException)
                {
                    var confirmation = new Confirmation
                    {
                        IsSuccess = false,
                        Errors = new List<string> { "Неверный формат данных." }
                    };
                    response.SendJson(JsonCamelCase(confirmation));
                    return;
                }

                // Only HttpHost passes through ToLiteral; the other fields are used as
                // deserialized.
                serverConfig.HttpHost = Extensions.StringExtensions.ToLiteral(serverConfig.HttpHost);
                ValidationResult validationResult = serverConfig.Validate();
                if (!validationResult.IsValid)
                {
                    var confirmation = new Confirmation
                    {
                        IsSuccess = false,
                        Errors = validationResult.Errors
                    };
                    response.SendJson(JsonCamelCase(confirmation));
                    return;
                }

                // Exactly four fields are copied; any other member of ServerConfigSaveModel is not
                // saved.
                var serviceConfig = new ServiceConfig()
                {
                    ControllerResponseTimeout = serverConfig.ControllerResponseTimeout,
                    HttpHost = serverConfig.HttpHost,
                    HttpPort = serverConfig.HttpPort,
                    PingTimeout = serverConfig.PingTimeout
                };
                
                // This handler only passes the values to SetServiceConfig; _httpServer is not
                // touched and keeps the host and port it was constructed with.
                _serviceConfigProvider.SetServiceConfig(serviceConfig);
                var ok = new Confirmation
                {
                    IsSuccess = true
                };
                response.SendJson(JsonCamelCase(ok));
            });

            // Changes the admin password; besides the new password, the body must repeat the
            // current one.
            _httpServer.Post("admin/setPassword/", (request, response) =>
            {
                var reqBody = request.Body;
                SetAdminPasswordModel setAdminPasswordModel = null;

                try
                {
                    // Same parse pattern as setServerConfig, with the same message for malformed
                    // and null bodies.
                    setAdminPasswordModel = JsonConvert.DeserializeObject<SetAdminPasswordModel>(reqBody);

                    if (setAdminPasswordModel == null)
                        throw new JsonSerializationException();
                }
                catch (JsonSerializationException)
                {
                    var confirmation = new Confirmation
                    {
                        IsSuccess = false,
                        Errors = new List<string> { "Неверный формат данных." }
                    };
                    response.SendJson(JsonCamelCase(confirmation));
                    return;
                }
                catch (JsonReaderException)
                {
                    var confirmation = new Confirmation
                    {
                        IsSuccess = false,
                        Errors = new List<string> { "Неверный формат данных." }
                    };
                    response.SendJson(JsonCamelCase(confirmation));
                    return;
                }

                // Проверка совпадения текущего пароля
                if (_serviceConfigProvider.GetAdminPassword() != setAdminPasswordModel.CurrentPassword)
                {
                    var confirmation = new Confirmation
                    {
                        IsSuccess = false,
                        Errors = new List<string> { "Введен неверный текущий пароль" }
                    };
                    response.SendJson(JsonCamelCase(confirmation));
                    return;
                }

                // The current-password check runs before Validate. A wrong current password is
                // therefore reported even when the new one would also fail validation, and
                // validation errors appear only once the current password matches.
                ValidationResult validationResult = setAdminPasswordModel.Validate();
                if (!validationResult.IsValid)
                {
                    var confirmation = new Confirmation
                    {
                        IsSuccess = false,
                        Errors = validationResult.Errors
                    };
                    response.SendJson(JsonCamelCase(confirmation));
                    return;
                }

                // Смена пароля
                _serviceConfigProvider.SetAdminPassword(setAdminPasswordModel.NewPassword);
                // The BasicAuth checks above read the password on each request, so from the next
                // request on, credentials still carrying the old password are refused.
                var ok = new Confirmation
                {
                    IsSuccess = true
                };
                response.SendJson(JsonCamelCase(ok));
            });
        }
    }
}
