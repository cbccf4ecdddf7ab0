/*
 * Loads one product's entry from an activated license file and checks it, exposing the outcome as
 * read-only state: expiry, demo use, grace days, validity, database limit and allowed connections.
 * The constructor resolves the activation file, reads the license and keeps the first application
 * whose product ID matches, and it must succeed before any other member is used. Validate then
 * checks the application version and the library's validation codes. Failures become
 * LicenseException unless they qualify for a grace period or come from a demo or training license.
 * Once the codes are processed, the activation record is saved beside the license, whether the
 * check passed or failed.
 */
using Obnevio.LfLicense;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;

namespace Obnevio.QuickFields.Connection
{
	public sealed class QFApplicationLicense : IApplicationLicense
	{
		private readonly string licensePath;

		/// <summary>
		/// Lowest application version that Validate accepts, compared as a number after parsing.
		/// </summary>
		private readonly double minValidVersion = 10.3;

		private const int GracePeriodLength = 7;

		private Application application;

		private ApplicationLicense applicationLicense;

		private List<string> connections;

		private readonly Logger logger = new Logger();

		public bool IsDemoLicense
		{
			get;
			private set;
		}

		public bool IsExpired
		{
			get;
			private set;
		}

		public bool IsGracePeriod
		{
			get;
			private set;
		}

		public int GraceDaysLeft
		{
			get;
			private set;
		}

		public bool IsValid
		{
			get;
			private set;
		}

		public int? Databases
		{
			get;
			private set;
		}

		public IEnumerable<string> Connections => connections;

		public QFApplicationLicense(string licenseFile, int productId)
		{
			connections = new List<string>();
			// A bare file name with no directory part is looked up under the common application
			// data folder; for example, "qf.lic" becomes ...\Obnevio\Quick Fields\Licenses\qf.lic.
			if (string.IsNullOrEmpty(Path.GetDirectoryName(licenseFile)))
			{
				licenseFile = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Obnevio\\Quick Fields\\Licenses"), licenseFile);
			}
			ActivationInformation activationInformation = ActivationInformation.ReadActivationInformation(licenseFile);
			// The activation record names the actual license file; if that file is missing, the
			// product counts as unregistered.
			if (!File.Exists(activationInformation.LicenseFile))
			{
				throw new FileNotFoundException(Resource.LicenseNotRegistered, licenseFile);
			}
			ApplicationLicense applicationLicense = LfLicenseReader.ReadApplicationLicense(activationInformation.LicenseFile);
			// Only the first matching application is used. With no match the constructor throws,
			// so no instance exists with a null application.
			foreach (Application application in applicationLicense.Applications)
			{
				if (application.ProductID == productId)
				{
					this.application = application;
					this.applicationLicense = applicationLicense;
					IsExpired = application.IsExpired();
					IsDemoLicense = application.IsFeaturePresent("Demo");
					licensePath = activationInformation.LicenseFile;
					if (application.Connections != null && application.Connections.Count > 0)
					{
						connections.AddRange(application.Connections);
					}
					if (application.Databases.HasValue)
					{
						Databases = application.Databases;
					}
					else
					{
						Databases = null;
					}
					return;
				}
			}
			throw new ArgumentOutOfRangeException("productId");
		}

		public bool HasFeature(string feature)
		{
			return application.IsFeaturePresent(feature);
		}

		public void Validate()
		{
			ActivationInformation activationInformation = ActivationInformation.ReadActivationInformation(licensePath);
			double result = 0.0;
			// The version must parse as a plain decimal in invariant culture. "10.3" and "11" pass
			// and "10.2" is too low, while "10.3.1" and "10,3" fail to parse and are rejected the
			// same way.
			if (!double.TryParse(application.Version, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out result) || result < minValidVersion)
			{
				logger.LogInfo("[QFApplicationLicense::Validate]Current application is " + JsonConvert.SerializeObject(application), "General", 2, 1);
				throw new System.ComponentModel.LicenseException(GetType(), this, Resource.InvalidLicenseProductVersion);
			}
			List<int> locations = new List<int> { 1, 2 };
			IEnumerable<ValidationErrorCode> errorCodes = applicationLicense.ValidateEx(application, locations);
			ValidateErrorCode(errorCodes, activationInformation);
			// This line is reached only when no code raised an exception; the constructor never
			// sets IsValid to true.
			IsValid = true;
		}

		private void ValidateErrorCode(IEnumerable<ValidationErrorCode> errorCodes, ActivationInformation activation)
		{
			try
			{
				string text = string.Empty;
				bool flag = false;
				bool flag2 = false;
				// Codes are handled in order. ErrNone resets the activation record to today with
				// no grace days and ends the check, and codes without a case are skipped. Both
				// flags are declared outside the loop, so a value set by one code still holds for
				// later codes.
				foreach (ValidationErrorCode errorCode in errorCodes)
				{
					switch (errorCode)
					{
					case ValidationErrorCode.ErrExpired:
						text = Resource.LicenseErrorExpired;
						break;
					case ValidationErrorCode.ErrFileNotRegistered:
						text = Resource.LicenseNotRegistered;
						break;
					case ValidationErrorCode.ErrHttpRequest:
						text = Resource.LicenseErrorBadResponse;
						break;
					case ValidationErrorCode.ErrHttpWebRequest:
						flag2 = CheckGracePeriod(activation);
						text = Resource.LicenseErrorConnectionFailed;
						break;
					case ValidationErrorCode.ErrOutOfCpuCount:
						text = Resource.LicenseErrorExceededCPUCount;
						break;
					case ValidationErrorCode.ErrInvalidSignature:
						text = Resource.LicenseErrorInvalidSignature;
						break;
					case ValidationErrorCode.ErrManagerNotFound:
						flag2 = CheckGracePeriod(activation);
						text = Resource.LicenseErrorManagerNotFound;
						break;
					case ValidationErrorCode.ErrInvalidData:
						// Demo and training licenses tolerate mismatched data, fingerprint or host
						// ID; instead of failing, the activation date is restarted.
						flag = application.IsFeaturePresent("Demo") || application.IsFeaturePresent("Training");
						text = Resource.LicenseErrorMismatchedData;
						break;
					case ValidationErrorCode.ErrMismatchedFingerprint:
						flag = application.IsFeaturePresent("Demo") || application.IsFeaturePresent("Training");
						text = Resource.LicenseErrorMismatchedFingerprint;
						break;
					case ValidationErrorCode.ErrMismatchedHostID:
						flag = application.IsFeaturePresent("Demo") || application.IsFeaturePresent("Training");
						text = Resource.LicenseErrorMismatchedHostID;
						break;
					case ValidationErrorCode.ErrRequestTimeout:
						flag2 = CheckGracePeriod(activation);
						text = Resource.LicenseErrorTimeout;
						break;
					case ValidationErrorCode.ErrUnknown:
						flag2 = CheckGracePeriod(activation);
						text = Resource.LicenseErrorUnknownException;
						break;
					case ValidationErrorCode.ErrWeb:
						flag2 = CheckGracePeriod(activation);
						text = Resource.LicenseErrorUnknownWebException;
						break;
					case ValidationErrorCode.ErrNone:
						activation.ActivationExpired = false;
						activation.ActivationDate = DateTime.Today;
						activation.GracePeriod = 0;
						return;
					default:
						continue;
					}
					// Example: a GracePeriod of 4 gives 7 - 3 = 4 days left.
					if (flag2)
					{
						GraceDaysLeft = 7 - (activation.GracePeriod - 1);
						IsGracePeriod = true;
					}
					if (flag)
					{
						activation.ActivationDate = DateTime.Today;
						activation.GracePeriod = 0;
					}
					// A code whose message is set, and which neither the grace rule nor the demo
					// rule excuses, stops validation with the localized message.
					if (!flag && !flag2 && !string.IsNullOrEmpty(text))
					{
						IsValid = false;
						throw new System.ComponentModel.LicenseException(GetType(), this, string.Format(Resource.LicenseErrorPrefix, text));
					}
				}
			}
			catch (Exception)
			{
				// Thrown errors, including the LicenseException above, are logged with the
				// application details and rethrown unchanged.
				if (application != null)
				{
					logger.LogInfo("[QFApplicationLicense::ValidateErrorCode]Current application is " + JsonConvert.SerializeObject(application), "General", 2, 1);
				}
				throw;
			}
			finally
			{
				// Runs on both success and failure, persisting any grace or activation changes
				// into the license file's directory.
				activation?.Save(Path.GetDirectoryName(licensePath));
			}
		}

		private bool CheckGracePeriod(ActivationInformation activationInformation)
		{
			// Counts whole elapsed days plus one: an activation date 3.4 days ago gives 3 + 1 = 4.
			activationInformation.GracePeriod = (int)(DateTime.Now - activationInformation.ActivationDate).TotalDays + 1;
			// More than seven whole days since activation ends the grace period only when the
			// record has a positive file time; otherwise grace continues regardless of age.
			if (activationInformation.ActivationFileTime > 0 && activationInformation.GracePeriod - 1 > 7)
			{
				activationInformation.ActivationExpired = true;
				return false;
			}
			return true;
		}
	}
}
