/*
 * Loads textures by url through a fixed number of concurrent channels and caches them by the url's
 * MD5 hash with a reference count. requestImage answers cached urls at once, starts a coroutine
 * when a channel is free, and otherwise queues the request. Update feeds queued requests into free
 * channels one per frame. ImageLoadAsync tries a Resources asset, then a PNG saved earlier in
 * persistent storage, then a download, and stores results through AddTexture. That method evicts
 * unreferenced textures when the cache is full, and releaseTexture lowers the counts that make
 * this possible.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ImageLoader : MonoBehaviour {

    /// <summary>
    /// Callbacks receive the requested url as the first argument, despite the parameter name, plus
    /// the texture and a success flag.
    /// </summary>
    public delegate void ImageOnLoaded(string md5hash, Texture2D tex, bool success);

    /// <summary>
    /// Cache entry keyed by the url's MD5; referenceCnt counts handed-out uses, and only entries at
    /// zero or below can be evicted.
    /// </summary>
    class ImagePack {
        public Texture2D        texture = null;
        public int              referenceCnt = 0;
        public string           url = string.Empty;
        public string           hash = string.Empty;
    };

    class Request {
        public ImageOnLoaded    callback = null;
        public string           url = string.Empty;
        public string           hash = string.Empty;
    };

    const int kQuestionMarkImageSize = 256;

    /// <summary>
    /// Each slot holds the url it is loading, or empty when free; both entry points refuse to start
    /// a url that already holds a slot.
    /// </summary>
    string[] m_WorkingChannels = new string[NvConst.kStreamloaderChannels];

    List<Request> m_requestQueue = new List<Request>();
    Dictionary<string, ImagePack> m_cachedList = new Dictionary<string, ImagePack>();
    /// <summary>
    /// Holds the result of Singlton.getInstance after the first successful lookup.
    /// </summary>
    static ImageLoader s_instance = null;
    
    public static ImageLoader getInstance() {
        if (s_instance == null) {
            s_instance = Singlton.getInstance("ImageLoader") as ImageLoader;
        }
        return s_instance;
    }

    void Awake() {
        for (int i = 0; i < NvConst.kStreamloaderChannels; ++i) {
            m_WorkingChannels[i] = string.Empty;
        }
    }
	
	// Update is called once per frame
	void Update () {
	    // At most one queued request is handled per frame, always the head of the queue.
	    if (m_requestQueue.Count > 0) {
            int freeSlot = -1;
            for (int i = 0; i < NvConst.kStreamloaderChannels; ++i) {
                if (m_WorkingChannels[i] == string.Empty) {
                    freeSlot = i;
                    break;
                }
            }
            if (freeSlot >= 0) {
                Request req = m_requestQueue[0];
                // While the head's url is still loading, the whole queue waits, including requests
                // for other urls behind it.
                if (System.Array.IndexOf(m_WorkingChannels, req.url) >= 0) {
                    // wait until the same url has been loaded
                    return;
                }
                m_requestQueue.RemoveAt(0);
                // A request queued behind an identical load finds the texture cached here and is
                // answered without reloading; with no callback, the reference count is not raised.
                if (m_cachedList.ContainsKey(req.hash)) {
                    if (req.callback != null) {
                        ImagePack pack = m_cachedList[req.hash];
                        pack.referenceCnt++;
                        req.callback(req.url, pack.texture, true);
                    }
                    return;
                }

                // Coroutine arguments are slot, url, hash and callback; the coroutine reads only
                // the last three and frees its slot by matching the url.
                object[] chunk = new object[4] { freeSlot, req.url, req.hash, req.callback };
                StartCoroutine("ImageLoadAsync", chunk);

                // mark the current loader has binded with a url
                m_WorkingChannels[freeSlot] = req.url;
            }
        }
	}

    // analysis the heavier works
    public void requestImage(string url, ImageOnLoaded callback) {
        // A null url is ignored and no callback is made.
        if (url != null) {
            string md5hash = Utility.Md5Sum(url);
            if (m_cachedList.ContainsKey(md5hash)) {
                if (callback != null) {
                    ImagePack pack = m_cachedList[md5hash];
                    pack.referenceCnt++;
                    callback(url, pack.texture, true);
                }
            } else {
                int freeSlot = -1;
                // Keeps the last free slot found, but a slot already loading this url forces
                // queueing; with channels [empty, "a"], a request for "a" finds slot 0 free, then
                // meets "a" and resets to -1.
                for (int i = 0; i < NvConst.kStreamloaderChannels; ++i) {
                    if (m_WorkingChannels[i] == string.Empty) {
                        freeSlot = i;
                    } 
                    else if( m_WorkingChannels[i] == url )
                    {
                        // do not issue a new load!
                        // queue it and wait until current request has been done;
                        freeSlot = -1;
                        break;
                    }
                }
                if (freeSlot < 0) {
                    Request _req = m_requestQueue.Find(
                        delegate (Request queued) {
                            // A repeat request with the same url and callback is dropped while
                            // queued; different callbacks each get their own entry.
                            return (queued.hash == md5hash && queued.callback == callback);
                        });
                    if (_req == null) {
                        _req = new Request();
                        _req.url = url;
                        _req.hash = md5hash;
                        _req.callback = callback;

                        m_requestQueue.Add(_req);
                    }
                }
                else {
                    object[] chunk = new object[4] { freeSlot, url, md5hash, callback };
                    StartCoroutine("ImageLoadAsync", chunk);

                    // mark the current loader has binded with a request
                    m_WorkingChannels[freeSlot] = url;
                }
            }
        }
    }

    /// <summary>
    /// Only lowers the count of the first matching entry; the texture is destroyed later, by
    /// eviction in AddTexture, once its count is zero or below.
    /// </summary>
    public void releaseTexture(Texture2D texture) {
        if (texture != null) {
            foreach (KeyValuePair<string, ImagePack> kvp in m_cachedList) {
                if (kvp.Value.texture == texture) {
                    kvp.Value.referenceCnt--;
                    break;
                }
            }
        }
    }

    IEnumerator ImageLoadAsync(System.Object args) {
        object[] param = args as object[];
        string url = param[1] as string;
        string md5hash = param[2] as string;
        ImageOnLoaded callback = param[3] as ImageOnLoaded;

        string finalUrl = string.Empty;
        bool localLoad = false;
        Texture2D tex = null;  
        bool done = false;
        // Sources are tried in order: a Resources asset at path url, then a PNG cached in
        // persistentDataPath under the hash, then the url itself.
        tex = Resources.Load(url, typeof(Texture2D)) as Texture2D;
        if (tex != null)
        {
            done = true;
        } 
        else if (System.IO.File.Exists(Application.persistentDataPath + "/" + md5hash + ".png")) 
        {
            finalUrl = "file://" + Application.persistentDataPath + "/" + md5hash + ".png";
            localLoad = true;
        }
        else 
        {
            finalUrl = url;
        }

        bool success = false;
        if (!done && finalUrl.Length > 0) {
            WWW www = new WWW(finalUrl);
            // wait for async loading
            yield return www;

            if (www.error == null) {
                tex = www.texture as Texture2D;
                if (tex != null) {
                    byte[] tex_stream = www.bytes;
                    // Downloads no larger than kQuestionMarkImageSize bytes count as failures and
                    // are not cached, though tex is still passed to the callback with success
                    // false.
                    if (tex_stream != null && tex_stream.Length > kQuestionMarkImageSize) {
                        if (!localLoad) {
                            // Remote downloads are re-encoded to PNG and saved under the hash, so
                            // later loads of this url take the local-file branch.
                            byte[] pngData = tex.EncodeToPNG();
                            System.IO.File.WriteAllBytes(Application.persistentDataPath + "/" + md5hash + ".png", pngData);
                        }
                        success = true;
                        AddTexture(url, md5hash, tex);
                    }
                }
            }
        }
        if (done) {
            success = true;
            AddTexture(url, md5hash, tex);
        }
        // The callback runs for failures too, before the slot is freed.
        if( callback != null ) {
            callback(url, tex, success);
        }

        // cleanup the chunkIndex slot
        for (int i = 0; i < NvConst.kStreamloaderChannels; ++i) {
            if (m_WorkingChannels[i] == url) {
                m_WorkingChannels[i] = string.Empty;
                break;
            }
        }
    }


    private void AddTexture(string url, string md5hash, Texture2D texture) {
        if (texture != null) {
            // Eviction happens only when the cache is full; every entry at zero or below is
            // destroyed and removed, and if all are in use the cache grows past the limit.
            if (m_cachedList.Count >= NvConst.kMaxStreamedTexture) {
                // go thru already exist objects, and check the count
                List<string> urlList = new List<string>();
                foreach (KeyValuePair<string, ImagePack> kvp in m_cachedList) {
                    if (kvp.Value.referenceCnt <= 0) {
                        urlList.Add(kvp.Key);
                    }
                }
                foreach (string id in urlList) {
                    ImagePack pack = m_cachedList[id];
                    Texture2D.Destroy(pack.texture);
                    m_cachedList.Remove(id);
                    pack = null;
                }
            }

            ImagePack _pack = new ImagePack();
            _pack.url = url;
            _pack.hash = md5hash;
            _pack.texture = texture;
            // The count starts at 1 for the load that created the entry; releaseTexture must be
            // called before it can be evicted.
            _pack.referenceCnt = 1;
            m_cachedList.Add(md5hash, _pack);
        }
    }
}
