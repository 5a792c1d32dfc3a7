using Manuscript;

namespace Manuscript2
{
	internal static partial class AppHelper
	{
		internal static void InitInspirationBook(MainForm form)
		{
		}

		internal static void InitPeopleBook(MainForm form)
		{
		}

		internal static void gbb(MainForm form)
		{
		}
	}
}
