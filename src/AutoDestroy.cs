/*
 * Destroys its GameObject delayTime seconds after Start, using a coroutine that waits and then
 * calls Destroy.
 */
using System;
using System.Collections;
using UnityEngine;

namespace PixelStarships
{
	public class AutoDestroy : MonoBehaviour
	{
		public AutoDestroy()
		{
		}

		private void Start()
		{
			base.StartCoroutine(this.AutoDestroyCoroutine());
		}

		public IEnumerator AutoDestroyCoroutine()
		{
			yield return new WaitForSeconds(this.delayTime);
			UnityEngine.Object.Destroy(base.gameObject);
			yield break;
		}

		/// <summary>
		/// Seconds; defaults to 2.
		/// </summary>
		public float delayTime = 2f;
	}
}
