namespace App.Main
{
	// 导出设置：MainForm 只创建它，未读取任何成员
	internal sealed class AppConfig
	{
	}

	// 窗体状态：MainForm 只以 default(FormState) 赋值
	internal struct FormState
	{
	}
}
