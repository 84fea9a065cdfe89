/*
 * Holds one process-wide Scandit setup: the world-facing camera, a data capture context, and a
 * barcode capture limited to DataMatrix and Code128. The constructor wires these together and
 * leaves capture disabled. Callers switch the camera with StartCamera/StopCamera and scanning with
 * StartBarcodeCapture/StopBarcodeCapture.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Scandit.DataCapture.Barcode.Capture.Unified;
using Scandit.DataCapture.Barcode.Data.Unified;
using Scandit.DataCapture.Core.Capture.Unified;
using Scandit.DataCapture.Core.Source.Unified;
using Scandit.DataCapture.Core.UI.Viewfinder.Unified;

namespace BradaRio.Services
{
	public class ScanditService
	{
		public const String
			SCANDIT_LICENSE_KEY = "YOUR_SCANDIT_LICENSE_KEY";

		/// <summary>
		/// With PublicationOnly, callers that race on first access may each run the constructor,
		/// but only one instance is published and returned to all of them.
		/// </summary>
		static readonly System.Lazy<ScanditService> instance = new System.Lazy<ScanditService>(() => new ScanditService(), System.Threading.LazyThreadSafetyMode.PublicationOnly);
		public static ScanditService Instance => instance.Value;

		public DataCaptureContext DataCaptureContext { get; private set; }
		public BarcodeCapture BarcodeCapture { get; private set; }
		public BarcodeCaptureSettings BarcodeCaptureSettings { get; private set; }
		public IViewfinder Viewfinder { get; private set; }

		/// <summary>
		/// Property initializers run before the constructor body, so the camera and its recommended
		/// settings already exist there. The camera may be null, which the null checks handle.
		/// </summary>
		public Camera CurrentCamera { get; private set; } = Camera.GetCamera(CameraPosition.WorldFacing);
		public CameraSettings CameraSettings { get; } = BarcodeCapture.RecommendedCameraSettings;

		readonly HashSet<Symbology> _symbologies = new HashSet<Symbology>
		{
			Symbology.DataMatrix, Symbology.Code128,
		};

		ScanditService()
		{
			// These async calls are started without being awaited, so the constructor can return
			// before they finish.
			CurrentCamera?.ApplySettingsAsync(CameraSettings);

			DataCaptureContext = DataCaptureContext.ForLicenseKey(SCANDIT_LICENSE_KEY);
			DataCaptureContext.SetFrameSourceAsync(CurrentCamera);

			BarcodeCaptureSettings = BarcodeCaptureSettings.Create();
			BarcodeCaptureSettings.EnableSymbologies(_symbologies);

			BarcodeCapture = BarcodeCapture.Create(DataCaptureContext, BarcodeCaptureSettings);

			// Capture starts disabled, so no barcodes are processed until StartBarcodeCapture.
			StopBarcodeCapture();

			Viewfinder = new RectangularViewfinder(RectangularViewfinderStyle.Legacy,
												   RectangularViewfinderLineStyle.Light);
		}

		public void StartBarcodeCapture()
		{
			BarcodeCapture.Enabled = true;
		}

		public void StopBarcodeCapture()
		{
			BarcodeCapture.Enabled = false;
		}

		public async Task<bool> StartCamera()
		{
			// With no camera there is nothing to switch, so false is returned.
			if (CurrentCamera == null)
				return false;
			var success = await CurrentCamera.SwitchToDesiredStateAsync(FrameSourceState.On);
			return success;
		}

		public async Task<bool> StopCamera()
		{
			if (CurrentCamera == null)
				return false;
			var success = await CurrentCamera.SwitchToDesiredStateAsync(FrameSourceState.Off);
			return success;
		}
	}
}
