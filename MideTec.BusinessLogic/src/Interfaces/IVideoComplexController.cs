/*
 * Commands sent to a video complex chosen by its id. ReloadCamera reports only a bool, while the
 * other commands return an OperationResult that carries a success flag and error text.
 */
using MideTec.BusinessLogic.Enums;
using MideTec.BusinessLogic.Models;

namespace MideTec.BusinessLogic.Interfaces
{
	public interface IVideoComplexController
    {
        bool ReloadCamera(int videoComplexId);
        /// <summary>
        /// Network values are passed as strings, matching SynenorComplexInfo fields.
        /// </summary>
        OperationResult SetControllerNetParameters(int videoComplexId, string controllerIP, string controllerNetMask, string controllerGateway);
        OperationResult ScreenWiper(int videoComplexId);
        OperationResult SwitchLight(int videoComplexId, bool lightOn);
        OperationResult CameraMode(int videoComplexId, BSPCameraMode cameraMode);
    }
}
