/*
 * Holds one weekend task entry read from JSON: the master task id and the reward granted for each
 * completed task, kept as plain get/set properties.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace Model
{
	public class FVGameWeekendTaskPropertyData
	{
		private int taskID, rewardCount;

		public FVGameWeekendTaskPropertyData() { }

		[JsonProperty("master_task_id")]
		public int TaskID
		{
			get { return taskID; }
			set { this.taskID = value; }
		}

		[JsonProperty("reward_per_task")]
		public int RewardCount
		{
			get { return rewardCount; }
			set { this.rewardCount = value; }
		}


	}
}
