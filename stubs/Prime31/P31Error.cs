// Stands in for Prime31's error object, handed to the Facebook plug-in's failure events.
namespace Prime31
{
	public class P31Error
	{
		public string message;

		public P31Error(string message)
		{
			this.message = message;
		}

		public override string ToString()
		{
			return "P31Error: " + message;
		}
	}
}
