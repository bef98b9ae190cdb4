/*
 * Tests network reachability by fetching a fixed URL from a temporary host object and reporting
 * the outcome through a callback. check creates that object, stores the callback and starts the
 * coroutine. When the request ends, an error reports false and anything else reports true; the
 * callback is invoked directly, so one is required, and the host object then destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace seltenex.server
{

    class _check_internet : MonoBehaviour
    {
        public delegate void Delegate(bool connected);
        public Delegate _connected_delegat;


        public static void check(Delegate onConnection)
        {
            GameObject _this = new GameObject("lib internet check object");
            _check_internet script = _this.AddComponent<_check_internet>();
            script._connected_delegat = onConnection;
            script._check();
        }

        public void _check()
        {
            print("CheckingNetwork");
            StartCoroutine(checkInternetConnection());

        }
        public IEnumerator checkInternetConnection()
        {
            WWW www = new WWW(_server._check_internet_url);
            yield return www;
            if (www.error != null)
            {
                _connected_delegat(false);
            }
            else
            {
                _connected_delegat(true);
            }
            www.Dispose();
            Destroy(gameObject);
        }
    }
}
