/*
 * Turns the trick effect value into a camera field of view. It writes the target into
 * CameraHorizontalFOVAdjustment instead of setting the camera directly. Wide screens, with an
 * aspect above FootballCfg.CameraFOVChangeAspect, use the horizontal range and others use the
 * vertical one. The last value and aspect are remembered, so when Update sees the aspect change,
 * the same value is reapplied in the matching range. The components are fetched in Awake and must
 * exist before the base class's Start bindings can deliver values.
 */
using RocketFootball.Data;
using RocketFootball.Tools;
using UnityEngine;

namespace RocketFootball.Effects
{
    [RequireComponent(typeof(CameraHorizontalFOVAdjustment))]
    [RequireComponent(typeof(Camera))]
    public class CameraFOVTrickTimeEffect : ATrickTimeEffect
    {
        [Space]
        [SerializeField]
        private float _defaultVerticalFOV;

        [SerializeField]
        private float _effectVerticalFOV;

        [Space]
        [SerializeField]
        private float _defaultHorizontalFOV;

        [SerializeField]
        private float _effectHorizontalFOV;

        [Space]
        [SerializeField]
        private float _defaultFOV;

        [SerializeField]
        private float _effectFOV;
        
        private CameraHorizontalFOVAdjustment _fovAdjustment;
        private Camera _camera;

        /// <summary>
        /// -1 marks that no aspect has been read yet.
        /// </summary>
        private float _lastCameraAspect = -1f;
        private float _lastEffectValue = -1f;
        private float _needFieldOfView = -1f;

        public CameraFOVTrickTimeEffect()
        {
            AddAwake(AwakeThis);
            AddUpdate(UpdateThis);
        }

        private void AwakeThis()
        {
            _fovAdjustment = GetComponent<CameraHorizontalFOVAdjustment>();
            _camera = GetComponent<Camera>();
        }

        protected override float GetCurrentEffectValue()
        {
            // Reads the aspect lazily when a tween starts before any value has been set.
            if (_lastCameraAspect <= 0f) 
                _lastCameraAspect = _camera.aspect;

            if (_lastCameraAspect > FootballCfg.CameraFOVChangeAspect)
            {
                // Inverse of SetEffectValue: with default 60, effect 80 and a target of 70, the
                // result is 0.5. The clamp keeps targets outside the range within 0–1.
                return Mathf.Clamp01(Mathf.InverseLerp(_defaultHorizontalFOV, _effectHorizontalFOV,
                                                        _fovAdjustment.NeedFieldOfView));
            }
            else
            {
                return Mathf.Clamp01(Mathf.InverseLerp(_defaultVerticalFOV, _effectVerticalFOV, 
                                                        _fovAdjustment.NeedFieldOfView));
            }
        }

        protected override void SetEffectValue(float value)
        {
            // The aspect is stored at write time, so UpdateThis sees no change on the next frame.
            _lastCameraAspect = _camera.aspect;
            _lastEffectValue = value;

            if (_lastCameraAspect > FootballCfg.CameraFOVChangeAspect)
            {
                _needFieldOfView = Mathf.Lerp(_defaultHorizontalFOV, _effectHorizontalFOV, value);
            }
            else
            {
                _needFieldOfView = Mathf.Lerp(_defaultVerticalFOV, _effectVerticalFOV, value);
            }
            _fovAdjustment.NeedFieldOfView = _needFieldOfView;
        }
        
        private void UpdateThis()
        {
            // On a resize or rotation, the last effect value is re-applied so the FOV switches to
            // the range for the new aspect.
            if (_lastCameraAspect != _camera.aspect)
            {
                _lastCameraAspect = _camera.aspect;
                SetEffectValue(_lastEffectValue);
            }
        }
    }
}
