using System.Windows.Forms;
namespace Manuscript
{
	internal sealed partial class MainForm : Form
	{
		internal Label inspirationNameLabelA, inspirationNameLabelB, inspirationNameLabelC, peopleNameLabelA, peopleNameLabelB, peopleNameLabelC, timelineNameLabelA, timelineNameLabelB, timelineNameLabelC;
		internal Panel peopleListPanel;
	}
}
