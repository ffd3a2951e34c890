/*
 * Records a list of entries, each pairing an action with a persistable object and a table row,
 * together with a nesting lock count and a recording state. AddEntry and AddNewEntry append
 * entries that differ only in the inverted flag. ReplaceReference merges entries so that one
 * object and one row end up in a single entry. Lookups compare by reference and return the
 * earliest match. BeginUpdate and EndUpdate are meant to be paired. The state starts as Stopped
 * and changes only through StartRecording, StopRecording and ResetJournal.
 */
using System;
using System.Collections.Generic;

namespace C1.C1Schedule
{
	internal class UpdateJournal
	{
        internal enum JournalAction
		{
			Insert,
			Update,
			Move,
			Delete,
			None
		}
        internal enum JournalState
		{
			Idle,
			Recording,
			Stopped
		}

		/// <summary>
		/// For JournalAction.None, returns null and stores nothing.
		/// </summary>
		internal UpdateJournal.JournalEntry AddEntry(UpdateJournal.JournalAction action, CollectionItemRow row, BasePersistableObject obj)
		{
            if (action == JournalAction.None)
				return null;
			JournalEntry item = new JournalEntry();
            item.SetInverted(false);
            item.SetAction(action);
			item.SetItem(obj);
			item.SetRow(row);
            IdList.Add(item);
			return item;
		}

		internal UpdateJournal.JournalEntry AddNewEntry(UpdateJournal.JournalAction action, BasePersistableObject obj, CollectionItemRow row)
		{
            if (action == JournalAction.None)
				return null;
			JournalEntry item = new JournalEntry();
            item.SetInverted(true);
            item.SetAction(action);
			item.SetItem(obj);
			item.SetRow(row);
            IdList.Add(item);
			return item;
		}

		/// <summary>
		/// One scan finds the first entry holding obj and the first holding row, and stops once
		/// both are found. If both indexes are equal (one shared entry, or neither found), nothing
		/// changes. Example: with entries [(o1,rX),(o2,rY)], calling (o1,rY) gives 0 and 1, so
		/// entry 0 takes rY and entry 1 is removed. If only the row is found, that entry takes obj.
		/// </summary>
		internal void ReplaceReference(BasePersistableObject obj, CollectionItemRow row)
		{
			if (obj == null || row == null)
				return;
			int iObjIndex = -1;
			int iRowIndex = -1;
            for (int index = 0; index < IdList.Count && (iObjIndex < 0 || iRowIndex < 0); ++index)
			{
                JournalEntry pair = IdList[index];
				if (iObjIndex < 0 && (object)pair.Item == (object)obj)
					iObjIndex = index;
				if (iRowIndex < 0 && (object)pair.Row == (object)row)
					iRowIndex = index;
			}
			if (iObjIndex == iRowIndex)
				return;
			if (iObjIndex >= 0)
			{
                IdList[iObjIndex].SetRow(row);
				if (iRowIndex >= 0)
                    IdList.RemoveAt(iRowIndex);
			}
			else if (iRowIndex >= 0)
                IdList[iRowIndex].SetItem(obj);
		}

		internal UpdateJournal.JournalEntry FindByItem(BasePersistableObject obj)
		{
			if (obj == null)
				return null;
			for (int index = 0; index < IdList.Count; ++index)
			{
                // The casts to object force a reference comparison, so any == overload on the item
                // type is bypassed.
                if ((object)IdList[index].Item == (object)obj)
                    return IdList[index];
			}
			return null;
		}

		internal UpdateJournal.JournalEntry FindByRow(CollectionItemRow row)
		{
			if (row == null)
				return null;
			for (int index = 0; index < IdList.Count; ++index)
			{
                if ((object)IdList[index].Row == (object)row)
                    return IdList[index];
			}
			return null;
		}

		internal void BeginUpdate()
		{
			FLockCount++;
		}

		/// <summary>
		/// The count never goes below zero. Example: after two BeginUpdate calls, the first
		/// EndUpdate returns false and the second returns true. An unbalanced call at zero also
		/// returns true.
		/// </summary>
		internal bool EndUpdate()
		{
			if (FLockCount > 0)
				FLockCount--;
			return FLockCount == 0;
		}

		internal bool IsUpdating
		{
			get
			{
				return FLockCount > 0;
			}
		}

		internal void ClearEntries()
		{
		    IdList.Clear();
		}

		internal int Count
		{
			get
			{
                return IdList.Count;
			}
		}

		/// <summary>
		/// The index goes straight to the list indexer, so an index out of range throws.
		/// </summary>
		internal UpdateJournal.JournalEntry GetEntry(int index)
		{
            return IdList[index];
		}

		internal bool RemoveEntry(UpdateJournal.JournalEntry item)
		{
            return IdList.Remove(item);
		}

		internal JournalState State
		{
			get
			{
				return FState;
			}
		}

		/// <summary>
		/// Resets to Idle, not the initial Stopped, and drops all entries.
		/// </summary>
		internal void ResetJournal()
		{
			IdList.Clear();
			FState = JournalState.Idle;
		}

		internal void StartRecording()
		{
			FState = JournalState.Recording;
		}

		internal void StopRecording()
		{
			FState = JournalState.Stopped;
		}

        /// <summary>
        /// Entries are kept in insertion order.
        /// </summary>
        readonly List<JournalEntry> IdList = new List<JournalEntry>();
        JournalState FState = JournalState.Stopped;
        int FLockCount;

		/// <summary>
		/// Holds the data for one journal entry. Its own State is independent of the journal's
		/// state and changes only through SetState.
		/// </summary>
		internal class JournalEntry
		{
			BasePersistableObject FObj;
			UpdateJournal.JournalAction FAction;
		    CollectionItemRow FRow;
			UpdateJournal.JournalState FState;
			bool FIsInverted;
            internal UpdateJournal.JournalAction Action
			{
				get { return FAction; }
			}
            internal void SetAction(UpdateJournal.JournalAction value)
			{
				FAction = value;
			}
			internal BasePersistableObject Item
			{
				get { return FObj; }
			}
            internal void SetItem(BasePersistableObject value)
			{
				FObj = value;
			}
            internal CollectionItemRow Row
			{
			    get { return FRow; }
			}
            internal void SetRow(CollectionItemRow value)
            {
                FRow = value;
            }
            internal UpdateJournal.JournalState State
			{
				get { return FState; }
			}
            internal void SetState(UpdateJournal.JournalState value)
			{
				FState = value;
			}
            internal bool IsInverted
			{
                get { return FIsInverted; }
			}
            internal void SetInverted(bool value)
			{
                FIsInverted = value;
			}
		}
	}
}
