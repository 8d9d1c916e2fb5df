/*
 * Reports exceptions with optional string properties, and records feature usage under a name with
 * any number of tags.
 */
using System;
using System.Collections.Generic;

namespace Helium.Api.Models.Interfaces;

public interface IExceptionLess
{
	void CreateException(Exception exception, Dictionary<string, string> props = null!);

	void CreateFeatureUsage(string feature, params string[] tags);
}
