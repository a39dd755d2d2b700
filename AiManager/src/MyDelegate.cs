/*
 * Declares the callback signatures for the AI features. One passes recognition results with the
 * source and AI bitmaps; the study, confirm, add, delete and delete-last updates each pass a
 * single string.
 */
using System.Collections.Generic;
using System.Drawing;

namespace AiManager
{
    /// <summary>
    /// 定义委托
    /// </summary>
    public delegate void RefreshAiRecognizeEventHandler(List<string> lstItem, Bitmap bitmap, Bitmap aiBitmap, string strTop, bool aiIsManualRegz);

    public delegate void RefreshAiStudyEventHandler(string str);

    public delegate void RefreshAiConfirmEventHandler(string str);

    public delegate void RefreshAiAddEventHandler(string str);

    public delegate void RefreshAiDelEventHandler(string str);

    public delegate void RefreshAiDelLastEventHandler(string str);
}
