namespace Water.Flows
{
	/// <summary>The main levels.</summary>
	public class MainFlow : BaseFlow
	{
	}

	/// <summary>The "dont_drop" challenge.</summary>
	public class DontDropFlow : BaseFlow
	{
	}

	/// <summary>The "precise" challenge.</summary>
	public class PreciseFlow : BaseFlow
	{
	}

	/// <summary>The "turn_on" challenge.</summary>
	public class TurnOnFlow : BaseFlow
	{
	}

	/// <summary>The "flip" challenge.</summary>
	public class FlipFlow : BaseFlow
	{
	}

	/// <summary>The "winter2018" event levels.</summary>
	public class WinterFlow : BaseFlow
	{
	}

	/// <summary>The "valentine2019" event levels.</summary>
	public class ValentineFlow : BaseFlow
	{
	}
}
