/// <summary>
/// Holds only the ViewType enum, nested in ViewData, which names the two views that
/// UIManager.ShowView switches between.
/// </summary>
public class ViewCreator {

	public class ViewData {

		public enum ViewType
		{
			VIEW_SPLASH,
			VIEW_GAME,
		}
	}
}
