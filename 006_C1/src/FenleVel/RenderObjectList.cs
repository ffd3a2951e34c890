/*
 * A list of RenderObject items that adds no members of its own.
 */
using System.Collections.Generic;

namespace C1.FenleVel
{
	public class RenderObjectList : List<RenderObject>
	{
	}
}
