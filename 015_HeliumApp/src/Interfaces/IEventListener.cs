using Helium.App.Types;
using System;

namespace Helium.App.Interfaces
{
	/// <summary>
	/// Send commands between playerUI and track details event handler
	/// </summary>
	public interface IEventListener
	{
		/// <summary>
		/// Event Handler
		/// </summary>
		/// <param name="eventType"></param>
		/// <param name="value"></param>
		/// <param name="data"></param>
		/// <param name="bdata"></param>
		/// <param name="date"></param>
		void OnEvent(EventTypes eventType, int value = -1, string data = "", bool bdata = false, DateTime? date = null, object dataObject = null); // send value from eventsender to handlerValueObject
	}
}
