// Stand-in for UniWWWKit's WWWPostRequest: a url, its form fields and who runs and answers it.
using UnityEngine;

namespace UniWWWKit
{
    public class WWWPostRequest
    {
        public string url { get; private set; }
        public MonoBehaviour mono { get; private set; }
        public IWWWResponseHandler responseHandler { get; private set; }
        public WWWForm form { get; private set; }

        public WWWPostRequest(string url, MonoBehaviour mono, IWWWResponseHandler responseHandler)
        {
            this.url = url;
            this.mono = mono;
            this.responseHandler = responseHandler;
            form = new WWWForm();
        }

        public void AddField(string fieldName, string value)
        {
            form.AddField(fieldName, value);
        }

        public void AddField(string fieldName, int value)
        {
            form.AddField(fieldName, value);
        }

        public void AddBinaryData(string fieldName, byte[] contents)
        {
            form.AddBinaryData(fieldName, contents);
        }
    }
}
