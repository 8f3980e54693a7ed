// Stand-in for the Resto.Framework.Common and Resto.Common.Extensions libraries, which can't be had.
using System;
using log4net;

namespace Resto.Framework.Common
{
	public interface IBaseSettings
	{
		string ServerRmsUrl { get; }
		string ServerRmsLogin { get; }
		string ServerRmsPassword { get; }
	}

	public class LogWrapper
	{
		public ILog Log { get; }

		public LogWrapper(Type type)
		{
			Log = LogManager.GetLogger(type);
		}
	}
}

namespace Resto.Common.Extensions
{
	public static class NullableExtensions
	{
		/// <summary>
		/// The value, or the type's default when there is none.
		/// </summary>
		public static T GetValueOrFakeDefault<T>(this T? value) where T : struct
		{
			return value.GetValueOrDefault();
		}
	}
}
