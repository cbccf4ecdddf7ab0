// Stands in for the designer's session model: QFSessionManager, the capture sessions open in the designer.
using System;
using Obnevio.BatchProcessor;
using Obnevio.QuickFields.ComponentModel;

namespace Obnevio.QuickFields.Runtime
{
    public class QFSessionManager
    {
        public static QFSessionManager Instance { get; } = new QFSessionManager();

        public QFSession FindSession(Guid sessionId)
        {
            foreach (ISession session in BPManager.Instance.Sessions)
            {
                if (session is QFSession qfSession && qfSession.SessionId == sessionId)
                {
                    return qfSession;
                }
            }
            return null;
        }
    }
}
