/*
 * Makes a UI arrow bob sideways without end: on enable it takes its parent's Image color and snaps
 * to its anchor, then MoveOut and MoveIn tween its x, each starting the other on completion.
 */
using Pixelplacement;
using UnityEngine;
using UnityEngine.UI;

namespace PixelStarships
{
	public class CharacterCircleArrowAnimator : MonoBehaviour
	{
		public CharacterCircleArrowAnimator()
		{
		}

		private void OnEnable()
		{
			// Needs a parent with an Image component.
			base.GetComponent<Image>().color = base.transform.parent.GetComponent<Image>().color;
			base.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
			this.MoveOut();
		}

		public void MoveOut()
		{
			Vector3 position = base.transform.position;
			// Shifts by three times localScale.x, so a negative scale reverses direction; x 10
			// with scale 1 goes to 13.
			Tween.Value(position.x, base.transform.position.x + base.transform.localScale.x * 3f, delegate(float value)
			{
				base.transform.position = new Vector3(value, base.transform.position.y, base.transform.position.z);
			}, 0.3f, 0f, Tween.EaseLinear, Tween.LoopType.None, null, delegate
			{
				this.MoveIn();
			}, true);
		}

		public void MoveIn()
		{
			Vector3 position = base.transform.position;
			// Equal and opposite shift, so it ends back at its start.
			Tween.Value(position.x, base.transform.position.x + base.transform.localScale.x * -3f, delegate(float value)
			{
				base.transform.position = new Vector3(value, base.transform.position.y, base.transform.position.z);
			}, 0.5f, 0f, Tween.EaseOutStrong, Tween.LoopType.None, null, delegate
			{
				this.MoveOut();
			}, true);
		}
	}
}
