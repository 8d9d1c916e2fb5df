/*
 * Receives events by type, and every payload argument is optional, defaulting to -1, an empty
 * string, false or null.
 */
using System;
using Helium.App.Types;

namespace Helium.App.Infrastructure.Interfaces;

public interface IEventListener
{
	void OnEvent(EventTypes eventType, int value = -1, string data = "", bool bdata = false, DateTime? date = null, object dataObject = null);
}
