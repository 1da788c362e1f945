/*
 * Lets the link returned by states["path"] take event registrations directly, by casting its
 * delegate target back to the MecanimStateEvents that created it.
 */
using System;
using Ire.StateMachine;

namespace Ire
{
	/// <summary>
	/// states["상태 경로"] 하나로 고른 상태에 바로 이벤트를 등록하기 위한 확장.
	/// </summary>
	public static class MecanimStateExtensions
	{
		static MecanimStateEvents Events(MecanimStateLink link)
		{
			// The cast works only because the string indexer builds the link from
			// events.GetNormalizedTime, whose Target is that events object. A link built from any
			// other method gives null here, and the chained call then throws.
			return link.Target as MecanimStateEvents;
		}

		public static MecanimStateEvents Start(this MecanimStateLink link, Action action)
		{
			return Events(link).Start(action);
		}

		public static MecanimStateEvents TransitionIn(this MecanimStateLink link, Action action)
		{
			return Events(link).TransitionIn(action);
		}

		public static MecanimStateEvents TransitionOut(this MecanimStateLink link, Action action)
		{
			return Events(link).TransitionOut(action);
		}

		public static MecanimStateEvents Update(this MecanimStateLink link, Action action)
		{
			return Events(link).Update(action);
		}

		public static MecanimStateEvents At(this MecanimStateLink link, float time, Action action)
		{
			return Events(link).At(time, action);
		}

		public static MecanimStateEvents After(this MecanimStateLink link, float time, Action action)
		{
			return Events(link).After(time, action);
		}

		public static MecanimStateEvents Finally(this MecanimStateLink link, Action action)
		{
			return Events(link).Finally(action);
		}
	}
}
