// Stand-in for UnityEngine.SystemLanguage (Unity engine): the device's language.
namespace UnityEngine
{
	public enum SystemLanguage
	{
		ChineseSimplified = 40,
		ChineseTraditional = 41,
		English = 10,
		French = 14,
		German = 15,
		Italian = 21,
		Japanese = 22,
		Korean = 23,
		Russian = 30,
		Spanish = 34,
		Thai = 36,
		Vietnamese = 39
	}
}
