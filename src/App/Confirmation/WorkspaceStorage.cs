/*
 * Works out where the program's folders and data files live under the application base directory,
 * and makes sure they exist before other code uses them. The constructor first fills every path
 * field by appending a fixed relative path to AppDomain.CurrentDomain.BaseDirectory. It then
 * creates four folders and creates each listed file as an empty file if it is absent. Existing
 * folders and files are left as they are, so their contents survive every new instance. Each
 * instance repeats these disk checks, and its path fields, invalid file-name characters and text
 * buffer are read directly by the forms that hold it.
 */
using System;
using System.IO;
using System.Text;

namespace App.Confirmation
{
	//零散属性初始化类
	internal sealed class WorkspaceStorage
	{
		/// <summary>
		/// All the work happens on construction. An exception from Directory.CreateDirectory or
		/// File.Create, such as a missing write permission, escapes from here, so new
		/// WorkspaceStorage() fails as a whole, and some folders or files may already have been
		/// created.
		/// </summary>
		public WorkspaceStorage()
		{
			BaseDirectory = AppDomain.CurrentDomain.BaseDirectory;
			ExecutablePath = AppDomain.CurrentDomain.BaseDirectory + "ixnera.exe";
			// ShenIniPath lies inside the drafts backup folder, and that folder is only created as
			// a parent of MaterialsBackupFolder below. The folder step must therefore stay ahead
			// of the file step, since File.Create does not create directories.
			ShenIniPath = AppDomain.CurrentDomain.BaseDirectory + "文稿备份\\shen.ini";
			// There are fifteen sound paths: sound.ini plus one file for each letter from A to M
			// and for P. Each is created empty later if it is missing.
			SoundIniPath = AppDomain.CurrentDomain.BaseDirectory + "sound\\sound.ini";
			SoundAIniPath = AppDomain.CurrentDomain.BaseDirectory + "sound\\a.ini";
			SoundBIniPath = AppDomain.CurrentDomain.BaseDirectory + "sound\\b.ini";
			SoundCIniPath = AppDomain.CurrentDomain.BaseDirectory + "sound\\c.ini";
			SoundDIniPath = AppDomain.CurrentDomain.BaseDirectory + "sound\\d.ini";
			SoundEIniPath = AppDomain.CurrentDomain.BaseDirectory + "sound\\e.ini";
			SoundFIniPath = AppDomain.CurrentDomain.BaseDirectory + "sound\\f.ini";
			SoundGIniPath = AppDomain.CurrentDomain.BaseDirectory + "sound\\g.ini";
			SoundHIniPath = AppDomain.CurrentDomain.BaseDirectory + "sound\\h.ini";
			SoundIIniPath = AppDomain.CurrentDomain.BaseDirectory + "sound\\i.ini";
			SoundJIniPath = AppDomain.CurrentDomain.BaseDirectory + "sound\\j.ini";
			SoundKIniPath = AppDomain.CurrentDomain.BaseDirectory + "sound\\k.ini";
			SoundLIniPath = AppDomain.CurrentDomain.BaseDirectory + "sound\\l.ini";
			SoundMIniPath = AppDomain.CurrentDomain.BaseDirectory + "sound\\m.ini";
			SoundPIniPath = AppDomain.CurrentDomain.BaseDirectory + "sound\\p.ini";

			// Paths are plain concatenation with no separator inserted, and folder paths end in a
			// backslash. The file paths below repeat the folder text instead of using these
			// fields, so renaming a folder means changing both.
			DraftsFolder = AppDomain.CurrentDomain.BaseDirectory + "文稿\\";
			// soundFolder is private and is read only by the existence check below; outside code
			// reaches the sound files through the Sound*IniPath fields.
			soundFolder = AppDomain.CurrentDomain.BaseDirectory + "sound\\";
			MaterialsFolder = AppDomain.CurrentDomain.BaseDirectory + "资料\\";

			InspirationFilePath = AppDomain.CurrentDomain.BaseDirectory + "资料\\灵感.txt";
			CharacterNotesFilePath = AppDomain.CurrentDomain.BaseDirectory + "资料\\人物笔记.txt";
			ChapterOutlineFilePath = AppDomain.CurrentDomain.BaseDirectory + "资料\\章节细纲.txt";
			StoryTimelineFilePath = AppDomain.CurrentDomain.BaseDirectory + "资料\\故事时间轴.txt";

			DraftsBackupFolder = AppDomain.CurrentDomain.BaseDirectory + "文稿备份\\";
			MaterialsBackupFolder = AppDomain.CurrentDomain.BaseDirectory + "文稿备份\\资料\\";

			// The array and the display string hold the same nine characters in the same order,
			// with spaces between them in the string, so an edit to one needs the matching edit to
			// the other.
			InvalidFileNameChars = new char[9] {'|', '*', ':', '\\', '/', '<', '>', '?', '"'};
			InvalidFileNameCharsText = "| * : \\ / < > ? \"";

			// 5000 is only the starting capacity; the builder grows past it when more text is
			// appended.
			TextBuffer = new StringBuilder(5000);

			// Directory.Exists returns a bool, so the boxed object is never null, and the folder
			// is created only when Exists reports false.
			object obj2 = Directory.Exists(DraftsFolder);
			if (obj2 == null || (bool)obj2 == false)
				Directory.CreateDirectory(DraftsFolder);
			object obj4 = Directory.Exists(MaterialsFolder);
			if (obj4 == null || (bool)obj4 == false)
				Directory.CreateDirectory(MaterialsFolder);
			object obj6 = Directory.Exists(soundFolder);
			if (obj6 == null || (bool)obj6 == false)
				Directory.CreateDirectory(soundFolder);
			// CreateDirectory also creates missing parents, so this call also brings
			// DraftsBackupFolder into being, which ShenIniPath needs next.
			object obj8 = Directory.Exists(MaterialsBackupFolder);
			if (obj8 == null || (bool)obj8 == false)
				Directory.CreateDirectory(MaterialsBackupFolder);

			// File.Create would truncate an existing file, so this Exists guard is what preserves
			// saved content; a missing file is created with zero length.
			object obj10 = File.Exists(ShenIniPath);
			if (obj10 == null || (bool)obj10 == false)
			{
				FileStream fileStream1 = File.Create(ShenIniPath);
				// Closing at once releases the handle File.Create opened, so later opens of the
				// same path in this process are not refused because of it.
				fileStream1.Close();
			}
			// Each file gets its own block and nothing loops over the paths, so a new path field
			// also needs its own check here.
			object obj12 = File.Exists(SoundIniPath);
			if (obj12 == null || (bool)obj12 == false)
			{
				FileStream fileStream2 = File.Create(SoundIniPath);
				fileStream2.Close();
			}
			object obj14 = File.Exists(SoundAIniPath);
			if (obj14 == null || (bool)obj14 == false)
			{
				FileStream fileStream3 = File.Create(SoundAIniPath);
				fileStream3.Close();
			}
			object obj16 = File.Exists(SoundBIniPath);
			if (obj16 == null || (bool)obj16 == false)
			{
				FileStream fileStream4 = File.Create(SoundBIniPath);
				fileStream4.Close();
			}
			object obj18 = File.Exists(SoundCIniPath);
			if (obj18 == null || (bool)obj18 == false)
			{
				FileStream fileStream5 = File.Create(SoundCIniPath);
				fileStream5.Close();
			}
			object obj20 = File.Exists(SoundDIniPath);
			if (obj20 == null || (bool)obj20 == false)
			{
				FileStream fileStream6 = File.Create(SoundDIniPath);
				fileStream6.Close();
			}
			object obj22 = File.Exists(SoundEIniPath);
			if (obj22 == null || (bool)obj22 == false)
			{
				FileStream fileStream7 = File.Create(SoundEIniPath);
				fileStream7.Close();
			}
			object obj24 = File.Exists(SoundFIniPath);
			if (obj24 == null || (bool)obj24 == false)
			{
				FileStream fileStream8 = File.Create(SoundFIniPath);
				fileStream8.Close();
			}
			object obj26 = File.Exists(SoundGIniPath);
			if (obj26 == null || (bool)obj26 == false)
			{
				FileStream fileStream9 = File.Create(SoundGIniPath);
				fileStream9.Close();
			}
			object obj28 = File.Exists(SoundHIniPath);
			if (obj28 == null || (bool)obj28 == false)
			{
				FileStream fileStream10 = File.Create(SoundHIniPath);
				fileStream10.Close();
			}
			object obj30 = File.Exists(SoundIIniPath);
			if (obj30 == null || (bool)obj30 == false)
			{
				FileStream fileStream11 = File.Create(SoundIIniPath);
				fileStream11.Close();
			}
			object obj32 = File.Exists(SoundJIniPath);
			if (obj32 == null || (bool)obj32 == false)
			{
				FileStream fileStream12 = File.Create(SoundJIniPath);
				fileStream12.Close();
			}
			object obj34 = File.Exists(SoundKIniPath);
			if (obj34 == null || (bool)obj34 == false)
			{
				FileStream fileStream13 = File.Create(SoundKIniPath);
				fileStream13.Close();
			}
			object obj36 = File.Exists(SoundLIniPath);
			if (obj36 == null || (bool)obj36 == false)
			{
				FileStream fileStream14 = File.Create(SoundLIniPath);
				fileStream14.Close();
			}
			object obj38 = File.Exists(SoundMIniPath);
			if (obj38 == null || (bool)obj38 == false)
			{
				FileStream fileStream15 = File.Create(SoundMIniPath);
				fileStream15.Close();
			}
			object obj40 = File.Exists(SoundPIniPath);
			if (obj40 == null || (bool)obj40 == false)
			{
				FileStream fileStream16 = File.Create(SoundPIniPath);
				fileStream16.Close();
			}

			// The four text files sit in the materials folder created above and, like the ini
			// files, start empty.
			object obj42 = File.Exists(InspirationFilePath);
			if (obj42 == null || (bool)obj42 == false)
			{
				FileStream fileStream17 = File.Create(InspirationFilePath);
				fileStream17.Close();
			}
			object obj44 = File.Exists(CharacterNotesFilePath);
			if (obj44 == null || (bool)obj44 == false)
			{
				FileStream fileStream18 = File.Create(CharacterNotesFilePath);
				fileStream18.Close();
			}
			object obj46 = File.Exists(ChapterOutlineFilePath);
			if (obj46 == null || (bool)obj46 == false)
			{
				FileStream fileStream19 = File.Create(ChapterOutlineFilePath);
				fileStream19.Close();
			}
			// This is the last of twenty files. If any earlier File.Create throws, the files after
			// it in this sequence are not created for that instance.
			object obj48 = File.Exists(StoryTimelineFilePath);
			if (obj48 == null || (bool)obj48 == false)
			{
				FileStream fileStream20 = File.Create(StoryTimelineFilePath);
				fileStream20.Close();
			}
		}

		/// <summary>
		/// These are instance fields set in the constructor and not readonly, so every
		/// WorkspaceStorage has its own values, and holders can reassign them.
		/// </summary>
		internal string BaseDirectory;
		internal string ExecutablePath;
		internal string ShenIniPath;
		internal string SoundIniPath;
		internal string SoundAIniPath;
		internal string SoundBIniPath;
		internal string SoundCIniPath;
		internal string SoundDIniPath;
		internal string SoundEIniPath;
		internal string SoundFIniPath;
		internal string SoundGIniPath;
		internal string SoundHIniPath;
		internal string SoundIIniPath;
		internal string SoundJIniPath;
		internal string SoundKIniPath;
		internal string SoundLIniPath;
		internal string SoundMIniPath;
		internal string SoundPIniPath;
		internal string DraftsFolder;
		private string soundFolder;
		internal string MaterialsFolder;
		internal string InspirationFilePath;
		internal string CharacterNotesFilePath;
		internal string ChapterOutlineFilePath;
		internal string StoryTimelineFilePath;
		internal string DraftsBackupFolder;
		internal string MaterialsBackupFolder;
		internal char[] InvalidFileNameChars;
		internal string InvalidFileNameCharsText;
		internal StringBuilder TextBuffer;
		/// <summary>
		/// Field initializers run before the constructor body. digitLettersA, B and C each hold ten
		/// single letters, and each matching Text string joins the same letters in order, so index
		/// i of an array equals character i of its string.
		/// </summary>
		private string[] digitLettersA = new string[10] {"k", "s", "r", "o", "p", "z", "m", "d", "t", "y"};
		private string[] digitLettersB = new string[10] {"l", "w", "a", "x", "f", "h", "i", "c", "b", "n"};
		private string digitLettersAText = "ksropzmdty";
		private string digitLettersBText = "lwaxfhicbn";
		private string[] digitLettersC = new string[10] {"a", "w", "c", "t", "g", "h", "u", "k", "p", "m"};
		private string digitLettersCText = "awctghukpm";
		/// <summary>
		/// Each letterGroups array is declared with length 10, and the compiler checks that against
		/// its initializer, so every one has exactly ten entries.
		/// </summary>
		private string[] letterGroups1 = new string[10] {"AG", "EWM", "HB", "FT", "DI", "CJO", "LPN", "KVX", "RZS", "QYU"};
		private string[] letterGroups2 = new string[10] {"BFV", "GA", "LKY", "SDZ", "PQR", "MEN", "HOC", "TU", "IJ", "XW"};
		private string[] letterGroups3 = new string[10] {"TXU", "AIC", "BF", "EGD", "JK", "LZP", "OQR", "MWN", "YS", "HV"};
		private string[] letterGroups4 = new string[10] {"ADG", "FKI", "LP", "NHM", "UQ", "TW", "ORB", "SYV", "EXC", "JZ"};
		private string[] letterGroups5 = new string[10] {"SPD", "HNB", "JF", "RW", "XEU", "QT", "MVY", "ICL", "GO", "AKZ"};
		private string[] letterGroups6 = new string[10] {"CFM", "IXJK", "TW", "DRE", "YBG", "QZ", "VUO", "LS", "NH", "AP"};
		private string[] letterGroups7 = new string[10] {"AL", "GCK", "HVB", "TQ", "EFI", "MW", "XSP", "DU", "JYN", "ROZ"};
		private string[] letterGroups8 = new string[10] {"YU", "CS", "OPM", "QD", "WE", "LIN", "RFAJ", "HK", "VGB", "XTZ"};
		private string[] letterGroups9 = new string[10] {"ANO", "EJ", "IX", "CF", "UB", "MSD", "KLRY", "WH", "GVQT", "PZ"};
		private string[] letterGroups10 = new string[10] {"AI", "JN", "CM", "SPY", "KL", "BUGW", "FOD", "TE", "RVQ", "HXZ"};
		private string[] letterGroups11 = new string[10] {"ALE", "HU", "JCK", "QD", "RB", "OVNF", "PX", "YI", "SMT", "GWZ"};
		private string[] letterGroups12 = new string[10] {"ADI", "SJ", "UN", "FPQ", "RO", "ECX", "LMB", "KWT", "YH", "GVZ"};
		private string[] letterGroups13 = new string[10] {"AGF", "KP", "XH", "NQC", "UOT", "LM", "WSY", "RIE", "DV", "BJZ"};
		private string[] letterGroups14 = new string[10] {"AW", "XH", "GST", "DYE", "JP", "QFR", "LO", "UIC", "VKM", "NBZ"};
		private string[] letterGroups15 = new string[10] {"AVF", "JN", "OWL", "UM", "EG", "BDS", "KYT", "RH", "IPQ", "XCZ"};
		private string[] letterGroups16 = new string[10] {"ANCV", "WG", "MB", "OQP", "LH", "XDK", "FI", "UEY", "TRJ", "SZ"};
		private string[] letterGroups17 = new string[10] {"AE", "DC", "GL", "JFS", "KH", "ITM", "NOQ", "YR", "UPBW", "VXZ"};
		private string[] letterGroups18 = new string[10] {"AHL", "UE", "JQK", "DVC", "RNB", "FX", "PO", "YMI", "SWT", "GZ"};
		private string[] letterGroups19 = new string[10] {"QAL", "UD", "JHK", "VBC", "RF", "XN", "IPE", "YO", "SMT", "WGZ"};
		/// <summary>
		/// Twenty entries: the letters A to T in order.
		/// </summary>
		private string[] letterTable = new string[20] {"A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T"};
    }
}
