/*
 * Holds the current network status and calls onStatusChange with the new value each time curStatus
 * is assigned.
 */
namespace Zalritor {
	public class NetworkStatus {
		public static System.Action<NetStatus> onStatusChange = status =>
		{
			// Do nothing.
		};
		
		public static NetStatus _curStatus = NetStatus.NotConnected;
		public static NetStatus curStatus
		{
			get => _curStatus;
			set
			{
				_curStatus = value;
				onStatusChange(_curStatus);
			}
		}
	}
}
