/*
 * Holds one split of a render fragment: the owning fragment, its position, its position in the top
 * parent and a PageActions object. Clone and AssignFrom copy all four fields.
 */
namespace C1.FenleVel
{
	// Describes total information for the split: split itself and all attached actions which this split from this owner.
	internal class Split
	{
		private RenderFragment _owner;
		private double _position;
		private double _positionInTopParent;
		private PageActions _pageActions;

		/// <summary>
		/// Used only by Clone, which then fills every field through AssignFrom.
		/// </summary>
		private Split()
		{
		}

		/// <summary>
		/// Each split built here starts with its own new PageActions.
		/// </summary>
		public Split(RenderFragment owner, double position, double positionInTopParent): this()
		{
			_owner = owner;
			_position = position;
			_positionInTopParent = positionInTopParent;
			_pageActions = new PageActions();
		}

		public Split Clone()
		{
			Split clonedSplit = new Split();
			clonedSplit.AssignFrom(this);
			return clonedSplit;
		}

		public void AssignFrom(Split source)
		{
			_owner = source._owner;
			_position = source._position;
			_positionInTopParent = source._positionInTopParent;
			_pageActions = source._pageActions;
		}

		#region Properties

		public RenderFragment Owner
		{
			get { return _owner; }
			set { _owner = value; }
		}

		public double Position
		{
			get { return _position; }
			set { _position = value; }
		}

		public double PositionInTopParent
		{
			get { return _positionInTopParent; }
			set { _positionInTopParent = value; }
		}

		public PageActions PageActions
		{
			get { return _pageActions; }
			set { _pageActions = value; }
		}

		#endregion
	}
}
