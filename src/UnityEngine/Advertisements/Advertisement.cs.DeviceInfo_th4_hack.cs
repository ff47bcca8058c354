/*
 * Editor device-info platform that reports its name as "editor".
 */
using UnityEngine;

namespace UnityEngine.Advertisements
{
	internal class DeviceInfoEditor : DeviceInfoPlatform
	{
		public DeviceInfoEditor () { }
		public override string name() { return "editor"; }
	}
}
