/*
 * Holds connection and import options, and the ComponentModel attributes group, name and describe
 * them for property-grid editing. The process-wide instance is created lazily from the first
 * usable plugin section of an XML file next to the assembly, or as an empty Settings when none is
 * found. Update swaps it wholesale. Load walks the plugin elements by position until one has no
 * server node, and keeps only those that have both a documentImport node and a serverAddress
 * attribute.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Xml;
using Resto.Framework.Common;
using Resto.Transfer;
using log4net;

namespace ImportDocumentsTool
{
	[Serializable]
	public class Settings : IBaseSettings, IImportDocument
	{
		private const string CaptionCategory = "Загрузка документов из csv-файлов";
		private const string CommonCategory = "1. Подключение";
		private static readonly LogWrapper logWrapper = new LogWrapper(typeof(Settings));
		private static ILog Log => logWrapper.Log;

		//параметры подключения
		[Category(CommonCategory)]
		public string ServerRmsUrl { get; set; }

		[Category(CommonCategory)]
		public string ServerRmsLogin { get; set; }

		/// <summary>
		/// The masking applies only to display while editing; the value is still stored and copied
		/// as plain text.
		/// </summary>
		[Category(CommonCategory)]
		[PasswordPropertyText(true)]
		public string ServerRmsPassword { get; set; }

		//параметры загрузки документов
		[Category(CaptionCategory)]
		[DisplayName("Путь к документам")]
		[Description("Путь к папке откуда будут загружаться документы")]
		public string ImportPath { get; set; }

		[Category(CaptionCategory)]
		[DisplayName("Склад")]
		[Description("Код склада")]
		public string StoreCode { get; set; }

		[Category(CaptionCategory)]
		[DisplayName("Счет выручки")]
		[Description("Код счета выручки")]
		public string RevenueAccountCode { get; set; }

		[Category(CaptionCategory)]
		[DisplayName("Расходный счет")]
		[Description("Код расходного счета")]
		public string WriteoffAccountCode { get; set; }

		[Category(CaptionCategory)]
		[DisplayName("Концепция")]
		[Description("Код концепции")]
		public string ConceptionCode { get; set; }

		[Category(CaptionCategory)]
		[DisplayName("Маска расходных накладных")]
		[Description("Маска файлов с расходными накладными")]
		public string OutgoingInvoicesMask { get; set; }

		[Category(CaptionCategory)]
		[DisplayName("Маска приходных накладных")]
		[Description("Маска файлов с приходных накладными")]
		public string IncomingInvoicesMask { get; set; }

		/// <summary>
		/// This is null when the process attribute is missing or empty.
		/// </summary>
		[Category(CaptionCategory)]
		[DisplayName("Проводить документы")]
		[Description("Проводить документы")]
		public bool? Process { get; set; }

		[Category(CaptionCategory)]
		[DisplayName("Концепция ключей")]
		[Description("Код концепции ключей")]
		public string MappingConceptionCode { get; set; }

		/// <summary>
		/// The result is cached after the first access. An empty or failed Load gives a Settings
		/// with every property null, and that default is cached too, so the file is not read again.
		/// </summary>
		private static Settings instance;
		public static Settings Instance
		{
			get
			{
				if (instance == null)
				{
					var settings = Load();
					instance = settings.Count == 0 ? new Settings() : settings[0];
				}
				return instance;
			}
		}

		/// <summary>
		/// This replaces the shared instance in memory only; code that kept a reference to the old
		/// object still sees the old values.
		/// </summary>
		public static void Update(Settings newInstance)
		{
			instance = newInstance;
		}

		public static List<Settings> Load()
		{
			// The file is looked up beside the executing assembly's first module, not in the
			// working directory.
			var file = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName), "IntegrationServerSettings.xml");
			var result = new List<Settings>();
			if (!System.IO.File.Exists(file))
			{
				return result;
			}
			try
			{
				var doc = new XmlDocument();
				doc.Load(file);
				// XPath positions start at 1, so plugin[1] is the first plugin element.
				var plugNum = 1;
				// Example: plugin 1 has server and import, plugin 2 lacks documentImport, plugin 3
				// has both, plugin 4 has no server. The result then holds plugins 1 and 3, and
				// Instance uses plugin 1.
				while (true)
				{
					var xpath = "//httpServerSettings//plugins//plugin[" + plugNum + "]//settings";
					var rms = doc.SelectSingleNode($"{xpath}//server");
					if (rms == null)
					{
						break;
					}
					var import = doc.SelectSingleNode($"{xpath}//documentImport");
					if (import == null)
					{
						plugNum += 1;
						continue;
					}
					var options = new Settings();
					options.ServerRmsUrl = GetStringAttribute(rms.Attributes["serverAddress"]);
					// A plugin with no serverAddress is skipped rather than ending the scan.
					if (options.ServerRmsUrl == null)
					{
						plugNum += 1;
						continue;
					}
					options.ServerRmsLogin = GetStringAttribute(rms.Attributes["serverLogin"]);
					options.ServerRmsPassword = GetStringAttribute(rms.Attributes["serverPassword"]);
					options.ImportPath = GetStringAttribute(import.Attributes["importPath"]);
					options.StoreCode = GetStringAttribute(import.Attributes["storeCode"]);
					options.RevenueAccountCode = GetStringAttribute(import.Attributes["revenueAccountCode"]);
					options.WriteoffAccountCode = GetStringAttribute(import.Attributes["writeoffAccountCode"]);
					options.ConceptionCode = GetStringAttribute(import.Attributes["conceptionCode"]);
					options.OutgoingInvoicesMask = GetStringAttribute(import.Attributes["outgoingInvoicesMask"]);
					options.IncomingInvoicesMask = GetStringAttribute(import.Attributes["incomingInvoicesMask"]);
					options.Process = GetBoolAttribute(import.Attributes["process"]);
					options.MappingConceptionCode = GetStringAttribute(import.Attributes["mappingConceptionCode"]);
					result.Add(options);
					plugNum += 1;
				}
			}
			catch (Exception error)
			{
				// Parse or XPath errors are only logged, and any settings collected before the
				// error are still returned.
				Log.Error("Failed load", error);
			}
			return result;
		}

		private static string GetStringAttribute(XmlNode attr)
		{
			return attr == null ? null : attr.Value;
		}

		private static bool? GetBoolAttribute(XmlNode attr)
		{
			// The comparison ignores case, so "True" gives true, while any other non-empty text
			// such as "yes" gives false.
			return attr == null || string.IsNullOrEmpty(attr.Value) ? (bool?)null : attr.Value.ToLower() == "true";
		}

		public Settings GetCopy()
		{
			// Every property is a string or a bool?, so a shallow copy is enough for edits to the
			// copy to leave the original unchanged.
			return (Settings) MemberwiseClone();
		}
	}
}
