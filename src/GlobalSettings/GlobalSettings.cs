/*
 * Forwards configuration to the HttpGen singleton, whose request creation reads it.
 */
namespace GlobalSettings
{
	public static class GlobalSettings
	{
		public static void Init(GlobalInfo info)
		{
			HttpGen.Instance().Init(info);
		}

		public static GlobalInfo GlobalInfo()
		{
			return HttpGen.Instance().GlobalInfo;
		}
	}
}
