using Manuscript;

namespace Manuscript2
{
	internal static partial class AppHelper
	{
		internal static void InitInspirationBook(Manuscript.MainForm form)
		{
		}

		internal static void InitPeopleBook(Manuscript.MainForm form)
		{
		}

		internal static void gbb(Manuscript.MainForm form)
		{
		}
	}
}
