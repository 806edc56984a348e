/*
 * Each update sets the camera's vertical field of view from NeedFieldOfView. When the screen is
 * wider than the configured aspect, the value is treated as a horizontal angle and converted.
 * Otherwise it is used as the vertical angle directly.
 */
using org.ElvoMex.Core;
using RocketFootball.Data;
using UnityEngine;

namespace RocketFootball.Tools
{
    [RequireComponent(typeof(Camera))]
    public class CameraHorizontalFOVAdjustment : MonoBehaviourTool
    {
        private Camera _camera;

        /// <summary>
        /// Horizontal angle on a wide screen, vertical one otherwise
        /// </summary>
        public float NeedFieldOfView { get; set; }

        /// <summary>
        /// Handlers are registered in the constructor, so they exist before Awake and Update run.
        /// </summary>
        public CameraHorizontalFOVAdjustment()
        {
            AddAwake(AwakeThis);
            AddUpdate(UpdateThis);
        }

        private void AwakeThis()
        {
            _camera = GetComponent<Camera>();
        }

        private void UpdateThis()
        {
            if (_camera.aspect > FootballCfg.CameraFOVChangeAspect)
            {
                // Keeps the horizontal angle fixed. For example, 90° at aspect 2 gives tan 45° =
                // 1, atan(1 / 2) = 26.57°, and doubled gives 53.13° vertical.
                var halfWidth = Mathf.Tan(NeedFieldOfView * Mathf.Deg2Rad / 2f);
                _camera.fieldOfView = 2f * Mathf.Atan(halfWidth / _camera.aspect) * Mathf.Rad2Deg;
            }
            else
            {
                _camera.fieldOfView = NeedFieldOfView;
            }
        }
    }
}
