/*
 * Runs one asynchronous load of instrument data through the host's DataLoader and passes each
 * callback result, with the stored requests, to the host's ProcessData. RequestData ends any
 * pending load before starting a new one, so an instance holds at most one load handle. Cancel and
 * Dispose end that handle too. DataLoaded reports whether the latest callback's result was
 * completed.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using PowerLanguage;

namespace ChartingPlugin
{
    class QuoteData : IDisposable
    {
        public delegate void TIntervalAdded(DataRequest _request);
        public delegate void TQuoteLoaded(DataRequest _request, BarPriceLevels[] _bars);
        public delegate void TCanceled();

        #region diagnostic

        private static int QuoteDataObjectNumber = 0;

        #endregion

        private volatile bool disposed = false;
        private readonly DataProvider m_host;
        private readonly DataRequest[] m_requests;
        private IDataLoaderResult m_result;
        private readonly int m_myID;

        private volatile bool m_ticks_retrieved = false;
        public bool DataLoaded { get { return m_ticks_retrieved; } }

        public QuoteData(DataProvider mHost, DataRequest[] mRequest)
        {
            m_host = mHost;
            m_requests = mRequest;
            // Each instance takes the next number from a static counter, which serves only to tell
            // instances apart in trace output.
            m_myID = QuoteDataObjectNumber++;
        }

        public void Dispose()
        {
            // Repeated Dispose calls return here and do nothing.
            if (disposed)
                return;
            disposed = true;

            // cancel data loading
            Cancel();
        }

        public void Cancel()
        {
            // A null handle means no load is pending. Clearing it after EndLoadData keeps a second
            // Cancel from ending the same load twice.
            if (m_result != null)
            {
                m_host.DataLoader.EndLoadData(m_result);
                Trace.TraceInformation("End load data from last request for {0}", m_myID);
            }
            m_result = null;
        }

        public void RequestData()
        {
            // The flag is reset first, so DataLoaded reads false until the new load's callback
            // reports completion.
            m_ticks_retrieved = false;

            // cancel data loading
            Cancel();

            InstrumentDataRequest request = m_host.Request;

            Trace.TraceInformation("Start load data request [{1}-{2}]({3}) for {0}", m_myID, request.From, request.To, request.Subscribe2RT);

            m_result = m_host.DataLoader.BeginLoadData(request, (result) =>
            {
                // The flag is volatile, so readers on other threads see the value this callback
                // writes.
                m_ticks_retrieved = result.IsCompleted;
                m_host.ProcessData(result, m_requests);
            }, null);
        }
    }
}
