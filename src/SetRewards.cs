/*
 * When enabled, computes gold and experience from the count of cleared stages. Each physics tick
 * it then forces the master's money and the DeathRewards to those values.
 */
using RoR2;
using UnityEngine;

namespace SVoidBarnacle
{
	internal class SetRewards : MonoBehaviour
	{
		private void OnEnable()
		{
			body = GetComponent<CharacterBody>();
			rewards = GetComponent<DeathRewards>();
			if (addition)
			{
				// Additive mode adds 5 per cleared stage to the base, e.g. base 10 after 3 stages
				// gives 25.
				gold = (uint)Mathf.Ceil(baseGold + Run.instance.stageClearCount * 5);
				exp = (uint)Mathf.Ceil(baseExp + Run.instance.stageClearCount * 5);
				return;
			}
			// The multiplier is twice stageClearCount clamped to 2..99, so base 10 gives 20 at
			// stage 0 and 60 after 3 stages.
			gold = (uint)Mathf.Ceil(baseGold * Mathf.Clamp(Run.instance.stageClearCount * 2, 2, 99));
			exp = (uint)Mathf.Ceil(baseExp * Mathf.Clamp(Run.instance.stageClearCount * 2, 2, 99));
		}

		private void FixedUpdate()
		{
			if (!master && body && body.master)
			{
				master = body.master;
			}
			if (master && master.money != gold)
			{
				master.money = gold;
			}
			if (rewards)
			{
				if (rewards.goldReward != gold)
				{
					rewards.goldReward = gold;
				}
				if (rewards.expReward != exp)
				{
					rewards.expReward = exp;
				}
			}
		}

		public int baseGold;

		public int baseExp;

		public bool addition;

		private uint gold;

		private uint exp;

		public CharacterBody body;

		public CharacterMaster master;

		public DeathRewards rewards;
	}
}
