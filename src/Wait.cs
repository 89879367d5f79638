/*
 * Caches one end-of-frame and one fixed-update yield instruction in static fields, so every
 * coroutine yielding them reuses the same instances instead of allocating new ones.
 */
using UnityEngine;

namespace PixelStarships
{
	public static class Wait
	{
		private static WaitForEndOfFrame m_WaitForEndOfFrame = new WaitForEndOfFrame();
		public static WaitForEndOfFrame ForEndOfFrame
		{
			get
			{
				return Wait.m_WaitForEndOfFrame;
			}
		}

		private static WaitForFixedUpdate m_WaitForFixedUpdate = new WaitForFixedUpdate();
		public static WaitForFixedUpdate ForFixedUpdate
		{
			get
			{
				return Wait.m_WaitForFixedUpdate;
			}
		}
	}
}
