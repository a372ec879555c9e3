/*
 * Shows a skill cooldown on a UISprite. Fire sets the duration and starts the countdown, and
 * Update fills the sprite from 0 toward 1 as time passes, then sets it back to 0 when done.
 */
using UnityEngine;

public class SkillButton : MonoBehaviour {

	private float coolTimeMax = 0.5f;
	private float coolTime;

	private UISprite filledSprite;
	private bool isCooling;

	// Use this for initialization
	void Start () {
		filledSprite = GetComponent<UISprite>();
		coolTime = 0;
	}

	public bool InUseSkill() {
		// Returns true only when coolTime is below zero, then sets it to coolTimeMax; Update
		// decrements it only while isCooling.
		if (coolTime < 0) {
			coolTime = coolTimeMax;
			return true;
		} else {
			return false;
		}
	}

	public void Fire(float newCoolTime) {
		coolTimeMax = newCoolTime;
		coolTime = coolTimeMax;
		isCooling = true;
	}

	// Update is called once per frame
	void Update () {
		if (isCooling) {
			if (coolTime > 0) {	
				
				coolTime -= Time.deltaTime;
				// For example, Fire(2) followed by 0.5 s leaves coolTime at 1.5, so fill is 1 −
				// 0.75 = 0.25.
				filledSprite.fillAmount = 1 - coolTime/coolTimeMax;
			} else {
				
				isCooling = false;
				filledSprite.fillAmount = 0;
			}
		}
	}
}
