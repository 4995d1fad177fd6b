/*
 * Fetches a URL in a coroutine on this component and stores the finished WWW on the request before
 * calling its onFinished callback, if one is set. DownloadRequest also carries caller data through
 * to that callback. Conctenated<T> is a separate singly linked node holding one element and a
 * reference to the next.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

namespace com.calroRix.VkUnityPlugin
{
    public class Conctenated<T>
    {
        public Conctenated(T element)
        {
            Element = element;
        }

        public T Element
        {
            get;
            set;
        }


        public Conctenated<T> NextElement
        {
            get;
            set;
        }
    }


    public class Downloader : MonoBehaviour
    {
        public void download(DownloadRequest d)
        {
            StartCoroutine(_download(d));
        }


        private IEnumerator _download(DownloadRequest d)
        {
            string request = d.url;



            // Characters not allowed in a URI, such as spaces, are percent-escaped before the
            // request starts.
            WWW www = new WWW(System.Uri.EscapeUriString(request));

            yield return www;
            d.DownloadResult = www;

            if (d.onFinished != null)
                d.onFinished(d);
        }
    }

    public class DownloadRequest
    {
        public string url
        {
            get;
            set;
        }

        public System.Action<DownloadRequest> onFinished
        {
            get;
            set;
        }

        public WWW DownloadResult
        {
            get;
            set;
        }

        public object[] CustomData
        {
            get;
            set;
        }
    }
}
