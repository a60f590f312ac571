namespace RaldeRa.UnityCommon
{
	/// <summary>A bool that a console command reads and sets.</summary>
	public class SimpleBoolCommandVar
	{
		public bool Value;

		public SimpleBoolCommandVar(bool value = false)
		{
			Value = value;
		}

		public bool SetValue(bool value, ref string outputStr)
		{
			Value = value;
			outputStr = value.ToString();
			return true;
		}

		public object GetValue()
		{
			return Value;
		}
	}
}
