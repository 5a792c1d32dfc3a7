using System.Windows.Forms;

namespace ixnera
{
	internal class Class_zhuce
	{
		/// <summary>
		/// Runs ixneramain.Startup once, before this class is first used.
		/// </summary>
		static Class_zhuce()
		{
			ixneramain.Startup();
		}

		private string[] codeParts;

		private string registrationCode;

		private string[] keyParts;
    }
}
