namespace Obnevio.QuickFields.Connection
{
    using System;

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resource
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource()
        {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Obnevio.QuickFields.Connection.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to An error occurred with Quick Fields Web Service.
        /// </summary>
        internal static string CustomLoggerError
        {
            get
            {
                return ResourceManager.GetString("CustomLoggerError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unauthorized operation..
        /// </summary>
        internal static string DefaultForbiddenErrorMessage
        {
            get
            {
                return ResourceManager.GetString("DefaultForbiddenErrorMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Binary.
        /// </summary>
        internal static string FieldType_Binary
        {
            get
            {
                return ResourceManager.GetString("FieldType_Binary", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Date.
        /// </summary>
        internal static string FieldType_Date
        {
            get
            {
                return ResourceManager.GetString("FieldType_Date", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Date Time.
        /// </summary>
        internal static string FieldType_DateTime
        {
            get
            {
                return ResourceManager.GetString("FieldType_DateTime", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to List.
        /// </summary>
        internal static string FieldType_List
        {
            get
            {
                return ResourceManager.GetString("FieldType_List", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Long.
        /// </summary>
        internal static string FieldType_Long
        {
            get
            {
                return ResourceManager.GetString("FieldType_Long", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Numeric.
        /// </summary>
        internal static string FieldType_Numeric
        {
            get
            {
                return ResourceManager.GetString("FieldType_Numeric", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Short.
        /// </summary>
        internal static string FieldType_Short
        {
            get
            {
                return ResourceManager.GetString("FieldType_Short", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to String.
        /// </summary>
        internal static string FieldType_String
        {
            get
            {
                return ResourceManager.GetString("FieldType_String", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Time.
        /// </summary>
        internal static string FieldType_Time
        {
            get
            {
                return ResourceManager.GetString("FieldType_Time", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The {0} XML element does not conform to valid document class XML..
        /// </summary>
        internal static string InvalidDocumentClassXElement
        {
            get
            {
                return ResourceManager.GetString("InvalidDocumentClassXElement", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The configured license server URL does not match the product major version..
        /// </summary>
        internal static string InvalidLicenseProductVersion
        {
            get
            {
                return ResourceManager.GetString("InvalidLicenseProductVersion", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The metadata is invalid..
        /// </summary>
        internal static string InvalidMetadata
        {
            get
            {
                return ResourceManager.GetString("InvalidMetadata", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to When making this API call, there must be no processing argument..
        /// </summary>
        internal static string InvalidProcessingArgument
        {
            get
            {
                return ResourceManager.GetString("InvalidProcessingArgument", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The {0} XML element does not conform to valid session XML..
        /// </summary>
        internal static string InvalidSessionXElement
        {
            get
            {
                return ResourceManager.GetString("InvalidSessionXElement", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The {0} XML element does not conform to valid XML..
        /// </summary>
        internal static string InvalidXMLElement
        {
            get
            {
                return ResourceManager.GetString("InvalidXMLElement", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The {0} JSONString does not conform to the valid metadata JSON format..
        /// </summary>
        internal static string JsonStringNotMetadata
        {
            get
            {
                return ResourceManager.GetString("JsonStringNotMetadata", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The response from the server could not be read..
        /// </summary>
        internal static string LicenseErrorBadResponse
        {
            get
            {
                return ResourceManager.GetString("LicenseErrorBadResponse", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Failed to connect to the license server..
        /// </summary>
        internal static string LicenseErrorConnectionFailed
        {
            get
            {
                return ResourceManager.GetString("LicenseErrorConnectionFailed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Host has more CPUs than allowed by the license..
        /// </summary>
        internal static string LicenseErrorExceededCPUCount
        {
            get
            {
                return ResourceManager.GetString("LicenseErrorExceededCPUCount", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The license has expired..
        /// </summary>
        internal static string LicenseErrorExpired
        {
            get
            {
                return ResourceManager.GetString("LicenseErrorExpired", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License data was unreadable..
        /// </summary>
        internal static string LicenseErrorInvalidSignature
        {
            get
            {
                return ResourceManager.GetString("LicenseErrorInvalidSignature", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Corrupted or missing Central License Manager registry keys..
        /// </summary>
        internal static string LicenseErrorManagerNotFound
        {
            get
            {
                return ResourceManager.GetString("LicenseErrorManagerNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License data was unreadable..
        /// </summary>
        internal static string LicenseErrorMismatchedData
        {
            get
            {
                return ResourceManager.GetString("LicenseErrorMismatchedData", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Host fingerprint was incorrect..
        /// </summary>
        internal static string LicenseErrorMismatchedFingerprint
        {
            get
            {
                return ResourceManager.GetString("LicenseErrorMismatchedFingerprint", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Host is not authorized to run Quick Fields..
        /// </summary>
        internal static string LicenseErrorMismatchedHostID
        {
            get
            {
                return ResourceManager.GetString("LicenseErrorMismatchedHostID", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Licensing Error: .
        /// </summary>
        internal static string LicenseErrorPrefix
        {
            get
            {
                return ResourceManager.GetString("LicenseErrorPrefix", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The license server was not responding. Please verify that the server is currently running..
        /// </summary>
        internal static string LicenseErrorTimeout
        {
            get
            {
                return ResourceManager.GetString("LicenseErrorTimeout", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to An unknown exception occurred..
        /// </summary>
        internal static string LicenseErrorUnknownException
        {
            get
            {
                return ResourceManager.GetString("LicenseErrorUnknownException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to A web server error occurred.  ({0}).
        /// </summary>
        internal static string LicenseErrorUnknownWebException
        {
            get
            {
                return ResourceManager.GetString("LicenseErrorUnknownWebException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} is not registered..
        /// </summary>
        internal static string LicenseNotRegistered
        {
            get
            {
                return ResourceManager.GetString("LicenseNotRegistered", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The metadata for this document path has not been found..
        /// </summary>
        internal static string MetadataNotFound
        {
            get
            {
                return ResourceManager.GetString("MetadataNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The metadata update or creation was unsuccessful..
        /// </summary>
        internal static string MetadataUpdateFailed
        {
            get
            {
                return ResourceManager.GetString("MetadataUpdateFailed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The {0} XML element does not contain a valid {1} sub element..
        /// </summary>
        internal static string MissingXMLSubElement
        {
            get
            {
                return ResourceManager.GetString("MissingXMLSubElement", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to We couldn&apos;t retrieve your session from the Quick Fields Web Service. Is your repository down?.
        /// </summary>
        internal static string ServerConnectionFailed
        {
            get
            {
                return ResourceManager.GetString("ServerConnectionFailed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The settings directory must be created..
        /// </summary>
        internal static string SettingsDirectoryMustBeCreated
        {
            get
            {
                return ResourceManager.GetString("SettingsDirectoryMustBeCreated", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The {0} XML element does not conform to valid metadata XML..
        /// </summary>
        internal static string XMLElementNotMetadata
        {
            get
            {
                return ResourceManager.GetString("XMLElementNotMetadata", resourceCulture);
            }
        }
    }
}
