 
namespace DalleRex.CommonData
{
	#pragma warning disable 1591
	/// <summary>
	/// Summary description for MessageBase.
	/// </summary>
	public abstract class MessageBase
	{
		/// <summary>
		/// Auto-properties with no behaviour of their own; subclasses may override them.
		/// </summary>
		virtual protected object Destination 
		{
			set;
			get;
		}
		virtual protected object Content 
		{
			set;
			get;
		}
	}
}
