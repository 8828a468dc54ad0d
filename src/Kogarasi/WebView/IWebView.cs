/*
 * Declares a web view contract to create, size, show, navigate, run script in and tear down a
 * view, and callbacks for load start, finish or failure.
 */
namespace Kogarasi.WebView
{
    public interface IWebView
    {
        void Init(string name);
        void Term();
        void SetMargins(int left, int top, int right, int bottom);
        void SetVisibility(bool state);
        void LoadURL(string url);
        void EvaluateJS(string js);
    }

    public interface IWebViewCallback
    {
        void onLoadStart(string url);
        void onLoadFinish(string url);
        void onLoadFail(string url);
    }
}
