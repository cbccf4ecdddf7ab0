/*
 * Maps between the application model and the REST model in both directions through extension
 * methods named Convert, with the receiver's type choosing the direction. Each call builds a new
 * object from the copied fields, and a null receiver throws because its members are read directly.
 * Several mappings are not symmetric: some fields are copied only one way, so a round trip can
 * lose values. User fields pass through helpers that turn null or whitespace into an empty string.
 */
using System;
using System.Collections.Generic;
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.Connection.Models.Rest;
using AppSample = Obnevio.QuickFields.Connection.Models.Application.Sample;
using AppScript = Obnevio.QuickFields.Connection.Models.Application.Script;
using AppProcess = Obnevio.QuickFields.Connection.Models.Application.Process;
using AppSession = Obnevio.QuickFields.Connection.Models.Application.Session;
using AppDocumentClass = Obnevio.QuickFields.Connection.Models.Application.DocumentClass;
using AppVersion = Obnevio.QuickFields.Connection.Models.Application.Version;
using AppMetadata = Obnevio.QuickFields.Connection.Models.Application.Metadata;
using AppUser = Obnevio.QuickFields.Connection.Models.Application.User;
using Version = Obnevio.QuickFields.Connection.Models.Rest.Version;

namespace SessionClient
{
	internal static class HyperMediaExtensions
	{
		/*** Application Model to REST ***/
		public static Sample Convert(this AppSample appSample)
		{
			// ModificationDate is not copied toward REST, though the reverse mapping copies it,
			// and ItemType is written as its string form.
			return new Sample()
			{
				Id = appSample.Id,
				ItemType = appSample.ItemType.ConvertEnumToString(),
				Version = appSample.Version,
				Name = appSample.Name,
				PageNumber = appSample.PageNumber,
				Extension = appSample.Extension
			};
		}

		public static Script Convert(this AppScript appScript)
		{
			return new Script()
			{
				Id = appScript.Id,
				Version = appScript.Version,
				Path = appScript.Path,
				Enabled = appScript.Enabled,
				CompressedSize = appScript.CompressedSize,
				RawSize = appScript.RawSize
			};
		}

		public static Process Convert(this AppProcess appProcess)
		{
			// Position and Properties go to REST but are not read back by the reverse mapping, so
			// a round trip leaves them at the new object's initial values.
			return new Process()
			{
				Id = appProcess.Id,
				Name = appProcess.Name,
				Type = appProcess.Type,
				Section = appProcess.Section,
				Position = appProcess.Position,
				Properties = appProcess.Properties,
			};
		}

		public static Session Convert(this AppSession appSession)
		{
			// Creator and Modifier come from the Sid fields unchanged, except that null or
			// whitespace becomes an empty string.
			return new Session()
			{
				Id = appSession.Id,
				CreationDate = appSession.CreationDate,
				Creator = ConvertFromSidToUserName(appSession.CreatorSid),
				Description = appSession.Description,
				ModificationDate = appSession.ModificationDate,
				Modifier = ConvertFromSidToUserName(appSession.ModifierSid),
				Name = appSession.Name,
				Version = appSession.Version,
			};
		}

		public static DocumentClass Convert(this AppDocumentClass appDocumentClass)
		{
			// Uses the same field set and user handling as the session mapping.
			return new DocumentClass()
			{
				Id = appDocumentClass.Id,
				CreationDate = appDocumentClass.CreationDate,
				Creator = ConvertFromSidToUserName(appDocumentClass.CreatorSid),
				Description = appDocumentClass.Description,
				ModificationDate = appDocumentClass.ModificationDate,
				Modifier = ConvertFromSidToUserName(appDocumentClass.ModifierSid),
				Name = appDocumentClass.Name,
				Version = appDocumentClass.Version,
			};
		}

		public static Version Convert(this AppVersion appVersion)
		{
			return new Version()
			{
				Id = appVersion.Id,
				Comment = appVersion.Comment,
				ModificationDate = appVersion.ModificationDate,
				UserName = ConvertFromSidToUserName(appVersion.UserSid),
				VersionNumber = appVersion.VersionNumber,
			};
		}

		public static Metadata Convert(this AppMetadata appMetadata)
		{
			// Id is copied here, but the reverse mapping drops it, leaving the application Id at
			// its initial value.
			return new Metadata
			{
				Id = appMetadata.Id,
				Name = appMetadata.Name,
				Value = appMetadata.Value,
			};
		}

		private static string GetRestUserName(AppUser appUser)
		{
			return !string.IsNullOrWhiteSpace(appUser.Name) ? appUser.Name : string.Empty;
		}

		/*** REST to Application Model ***/
		public static AppSample Convert(this Sample restSample)
		{
			// The string is parsed back to ItemType ignoring case under the invariant culture, so
			// values differing only in letter case map to the same member.
			return new AppSample()
			{
				Id = restSample.Id,
				ItemType = restSample.ItemType.ConvertStringToEnum<ItemType>(StringComparison.InvariantCultureIgnoreCase),
				Version = restSample.Version,
				Name = restSample.Name,
				PageNumber = restSample.PageNumber,
				Extension = restSample.Extension,
				ModificationDate = restSample.ModificationDate,
			};
		}

		public static AppScript Convert(this Script restScript)
		{
			return new AppScript()
			{
				Id = restScript.Id,
				Version = restScript.Version,
				Path = restScript.Path,
				Enabled = restScript.Enabled,
				CompressedSize = restScript.CompressedSize,
				RawSize = restScript.RawSize
			};
		}

		public static AppProcess Convert(this Process restProcess)
		{
			return new AppProcess()
			{
				Id = restProcess.Id,
				Name = restProcess.Name,
				Type = restProcess.Type,
				Section = restProcess.Section,
			};
		}

		public static AppSession Convert(this Session restSession)
		{
			return new AppSession()
			{
				Id = restSession.Id,
				Name = restSession.Name,
				Description = restSession.Description,
				CreationDate = restSession.CreationDate,
				CreatorSid = ConvertFromUserNameToSid(restSession.Creator),
				ModificationDate = restSession.ModificationDate,
				ModifierSid = ConvertFromUserNameToSid(restSession.Modifier),
				Version = restSession.Version,
			};
		}

		public static AppDocumentClass Convert(this DocumentClass restDocumentClass)
		{
			return new AppDocumentClass()
			{
				Id = restDocumentClass.Id,
				Name = restDocumentClass.Name,
				Description = restDocumentClass.Description,
				CreationDate = restDocumentClass.CreationDate,
				CreatorSid = ConvertFromUserNameToSid(restDocumentClass.Creator),
				ModificationDate = restDocumentClass.ModificationDate,
				ModifierSid = ConvertFromUserNameToSid(restDocumentClass.Modifier),
				Version = restDocumentClass.Version,
			};
		}

		public static AppVersion Convert(this Version restVersion)
		{
			return new AppVersion()
			{
				Id = restVersion.Id,
				Comment = restVersion.Comment,
				ModificationDate = restVersion.ModificationDate,
				UserSid = ConvertFromUserNameToSid(restVersion.UserName),
				VersionNumber = restVersion.VersionNumber,
			};
		}

		public static AppMetadata Convert(this Metadata restMetadata)
		{
			// Value is cast, not converted. A Dictionary<string, object> passes through as the
			// same instance, null stays null, and any other type throws InvalidCastException.
			return new AppMetadata()
			{
				Name = restMetadata.Name,
				Value = (Dictionary<string, object>)restMetadata.Value
			};
		}

		/// <summary>
		/// No translation happens here: the input is returned as is unless it is null, empty or
		/// whitespace, which all become string.Empty.
		/// </summary>
		private static string ConvertFromSidToUserName(string name)
		{
			return !string.IsNullOrWhiteSpace(name) ? name : string.Empty;
		}

		/// <summary>
		/// Mirrors the helper above, so a user string survives a round trip unchanged, except that
		/// null or whitespace comes back empty.
		/// </summary>
		private static string ConvertFromUserNameToSid(string name)
		{
			return !string.IsNullOrWhiteSpace(name) ? name : string.Empty;
		}
	}
}
