namespace Innemodul {
    using System.Collections.Concurrent;
    using System.Collections.Generic;

    /// <summary>
    /// Metodekallenes tilbakemelding på feil som en delegat
    /// </summary>
    public delegate void SetErrMsgCallback(CommonUtils.typError Info);

    /// <summary>
    /// Metodekallenes tilbakemelding på status som en delegat
    /// </summary>
    public delegate void SetProgMsgCallback(typProgress Info);

    /// <summary>
    /// Metodekallenes mottar hendelser som en delegat
    /// </summary>
    public delegate void dlgOnMessageEventHandler(ConcurrentQueue<CommonUtils.typError> ErrorMessages, Queue<typProgress> ProgressMessages);
}  //  End namespace
