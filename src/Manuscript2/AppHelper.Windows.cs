using App.Info;

namespace Manuscript2
{
	internal static partial class AppHelper
	{
		internal static void fhx(PreviewForm form)
		{
		}
	}
}
