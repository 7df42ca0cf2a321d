// Stand-in for Revit's API (RevitAPI.dll): Revit is a CAD host and is not rebuilt here. It holds
// only what the LanmeRex add-in calls, doing plain in-memory work (see README).
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Start takes a copy of the document's element table. Commit keeps the changes; RollBack, or
    /// disposing without committing, puts the table back as it was at Start.
    /// </summary>
    public class Transaction : IDisposable
    {
        private readonly Document document;
        private SortedDictionary<int, Element> snapshot;

        public Transaction(Document document, string name = null)
        {
            this.document = document;
        }

        public void Start(string name = null)
        {
            snapshot = document.TakeSnapshot();
        }

        public void Commit()
        {
            snapshot = null;
        }

        public void RollBack()
        {
            if (snapshot != null)
                document.Restore(snapshot);
            snapshot = null;
        }

        public void Dispose()
        {
            RollBack();
        }
    }

    /// <summary>
    /// Groups transactions: Assimilate keeps what they did, RollBack undoes all of it.
    /// </summary>
    public class TransactionGroup : Transaction
    {
        public TransactionGroup(Document document, string name = null) : base(document, name)
        {
        }

        public void Assimilate()
        {
            Commit();
        }
    }
}
