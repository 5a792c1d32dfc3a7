// Stand-in for the Windows Media Player ActiveX control (AxWMPLib.AxWindowsMediaPlayer), which no registry serves and Mono cannot host: a plain control that only holds the place.
namespace AxWMPLib
{
	internal class AxWindowsMediaPlayer : System.Windows.Forms.Control
	{
	}
}
