namespace Water.Flows
{
	/// <summary>
	/// The rules of one level class, created by AppController.LoadFlow. Stars come from the ink
	/// left: 3 while at most a third of the level's ink is used, 2 while at most two thirds, then 1.
	/// </summary>
	public abstract class BaseFlow
	{
		public virtual int GetStarReceived()
		{
			LevelController.LevelMetadata metadata = LevelController.Instance.Metadata;
			float ink = metadata == null ? 0 : metadata.data.ink;
			float used = DrawController.Instance.InkUsed;
			if (used <= ink / 3f)
			{
				return 3;
			}
			if (used <= ink * 2f / 3f)
			{
				return 2;
			}
			return 1;
		}
	}
}
