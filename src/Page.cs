/// <summary>
/// Base class for screen pages. It stores the page type, records the screen's top and bottom y at
/// construction, and registers HandleUpdate every frame. Its virtual hooks are empty here, for
/// subclasses to override.
/// </summary>
public class Page : FContainer
{
		public PageTypes type;
		
		protected float _topY;
		protected float _bottomY;
		
		public Page (PageTypes type)
		{
				this.type = type;
				
				_topY = Futile.screen.halfHeight;
				_bottomY = -Futile.screen.halfHeight;
				
				ListenForUpdate (HandleUpdate);
		}
		
		public virtual void Destroy ()
		{
		}
		public virtual void Start ()
		{
		}
		public virtual void Begin ()
		{
		}
		public virtual void HandleUpdate ()
		{
		}

		public float topY {
				get {
						return _topY;
				}
		}

		public float bottomY {
				get {
						return _bottomY;
				}
		}
}
