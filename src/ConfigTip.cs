/*
 * Tips fetched by a random id.
 */
using UnityEngine;


	public class ConfigTipRecord
	{
		public int id;
		public string tip;
		
	}

	public class ConfigTip : SGConfigDataTable<ConfigTipRecord>
	{		

		protected override void RebuildIndex(){
			this.RebuildIndexByField<int>("id");
		}

		public ConfigTipRecord GetRandomTip() {
			// Int Range excludes its max, so ids 1 to Records.Count come out; ids must run from 1
			// without gaps.
			return 
            this.GetRecordByIndex<int>("id",  UnityEngine.Random.Range(1,Records.Count + 1));
		}
		
	}
