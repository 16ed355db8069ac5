/*
 * Loads sprites on request from a file under the persistent data path, the Resources folder, asset
 * bundles through AssetBundleManager, or a web download from the server root. GetSprite only
 * enqueues a DownloadQueue entry. Update drains the queue each frame: local and Resources requests
 * are handled at once, and bundle and web requests start a coroutine. Each successful load hands a
 * Sprite array to the entry's callback, while the failure checks log an error and return without
 * calling it. Start makes the first instance a persistent singleton and initialises
 * AssetBundleManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AssetBundles;

public class DownloadManager : MonoBehaviour
{
    /// <summary>
    /// Chooses the loader in Update; the _MULTI kinds return every sprite under one name, the
    /// others a one-element array.
    /// </summary>
    public enum DOWNLOAD_TYPE
    {
        LOCAL,
        RESOURCE,
        RESOURCE_MULTI,
        ASSETBUNDLE,
        ASSETBUNDLE_MULTI,
        WWW,
    }

    public int totalAB;
    /// <summary>
    /// Refreshed by Update while bundle downloads run: progressAB sums each download's progress and
    /// totalAB counts them, so downloads at 0.5 and 1.0 read 1.5 of 2; both keep their last values
    /// once none run.
    /// </summary>
    public float progressAB;

    private string objectName = "DownloadManager";

    public static DownloadManager instance = null;
    /// <summary>
    /// Set in Start to the persistent data path plus a trailing slash; LOCAL requests append their
    /// file path to it.
    /// </summary>
    public static string rootPath = string.Empty;
    /// <summary>
    /// Normalized pivot for every Sprite.Create here, so (0.5, 0.5) centres each sprite; z is
    /// dropped in the conversion to Vector2.
    /// </summary>
    public static Vector3 center = new Vector3(0.5f, 0.5f);
    private Queue<DownloadQueue> downloadQueue = new Queue<DownloadQueue>();

    public class DownloadQueue
    {
        public DOWNLOAD_TYPE type;
        public string assetBundleName;
        public string assetName;
        public System.Action<Sprite[]> callback;
    }

    /// <summary>
    /// For requests named by one path; assetBundleName stays null, and nothing loads before the
    /// next Update.
    /// </summary>
    public void GetSprite(DOWNLOAD_TYPE type, string filePath, System.Action<Sprite[]> callback)
    {
        var dq = new DownloadQueue();
        dq.type = type;
        dq.callback = callback;
        dq.assetName = filePath;
        downloadQueue.Enqueue(dq);

    }

    /// <summary>
    /// For bundle requests, which need both the bundle name and the asset name.
    /// </summary>
    public void GetSprite(DOWNLOAD_TYPE type, string assetBundleName, string assetName, System.Action<Sprite[]> callback)
    {
        var dq = new DownloadQueue();
        dq.type = type;
        dq.callback = callback;
        dq.assetName = assetName;
        dq.assetBundleName = assetBundleName;
        downloadQueue.Enqueue(dq);

    }

    IEnumerator Start()
    {
        // A second copy destroys itself so instance and the queue stay on the first one.
        if (instance != null)
        {
            Destroy(this.gameObject);
            yield break;
        }
        instance = this;
        this.gameObject.name = objectName;
        DontDestroyOnLoad(this.gameObject);

        rootPath = Application.persistentDataPath + @"/";

        yield return StartCoroutine(Initialize());
    }

    /// <summary>
    /// Points AssetBundleManager at the server root and, when Initialize returns a request, waits
    /// for it; Start yields on this.
    /// </summary>
    IEnumerator Initialize()
    {
        // AssetBundleManager initialize
        AssetBundleManager.SetSourceAssetBundleURL(VelriNex.Server.APP_ROOT + "/");
        var request = AssetBundleManager.Initialize();
        if (request != null)
            yield return StartCoroutine(request);
    }

    // Update is called once per frame
    void Update()
    {

        if (AssetBundleManager.m_DownloadingWWWs.Values.Count > 0)
        {
            progressAB = 0f;
            foreach (WWW www in AssetBundleManager.m_DownloadingWWWs.Values)
            {
                progressAB = progressAB + www.progress;
            }
            totalAB = AssetBundleManager.m_DownloadingWWWs.Values.Count;
            Debug.Log(progressAB + "/" + totalAB);
        }

        // Count is taken first so entries enqueued by callbacks during this pass wait for the next
        // frame.
        int count = downloadQueue.Count;

        for (var i = 0; i < count; i++)
        {
            Debug.Log("DownloadManager START");

            var dq = downloadQueue.Dequeue();

            switch (dq.type)
            {
                case DOWNLOAD_TYPE.LOCAL:
                    InstantiateSpriteLocal(dq);
                    break;
                case DOWNLOAD_TYPE.RESOURCE:
                    InstantiateSprite(dq);
                    break;
                case DOWNLOAD_TYPE.RESOURCE_MULTI:
                    InstantiateSpriteMulti(dq);
                    break;
                case DOWNLOAD_TYPE.ASSETBUNDLE:
                    StartCoroutine(InstantiateSpriteAsync(dq));
                    break;
                case DOWNLOAD_TYPE.ASSETBUNDLE_MULTI:
                    StartCoroutine(InstantiateSpriteMultiAsync(dq));
                    break;
                case DOWNLOAD_TYPE.WWW:
                    StartCoroutine(InstantiateSpriteWWWAsync(dq));
                    break;
            }
        }
    }

    void InstantiateSpriteLocal(DownloadQueue dq)
    {
        var path = DownloadManager.rootPath + dq.assetName;
        if (!System.IO.File.Exists(path))
        {
            Debug.LogError("Failed Load " + dq.type + ":" + dq.assetBundleName + "/" + dq.assetName);
            return;
        }
        // The 16x16 size is only a start: LoadImage resizes the texture to the decoded image, so
        // the rect below covers the whole image.
        var tex2D = new Texture2D(16, 16, TextureFormat.RGBA32, false);
        tex2D.LoadImage(System.IO.File.ReadAllBytes(path));
        tex2D.filterMode = FilterMode.Trilinear;

        var resSprite = new Sprite[1];

        // Pixels-per-unit 1 maps one texture pixel to one world unit.
        resSprite[0] = Sprite.Create(tex2D, new Rect(0, 0, tex2D.width, tex2D.height), center, 1f, 1, SpriteMeshType.Tight);
        resSprite[0].name = dq.assetName;
        dq.callback(resSprite);
    }

    void InstantiateSprite(DownloadQueue dq)
    {
        Debug.Log("InstantiateSprite");

        var resSprite = new Sprite[1];

        // Resources.Load gives null when no sprite exists at that path, the failure case checked
        // next.
        resSprite[0] = Resources.Load<Sprite>(dq.assetName);

        if (resSprite[0] == null)
        {
            Debug.LogError("Failed Load " + dq.type + ":" + dq.assetBundleName + "/" + dq.assetName);
            return;
        }
        dq.callback(resSprite);
    }

    void InstantiateSpriteMulti(DownloadQueue dq)
    {
        Debug.Log("InstantiateSpriteMulti");

        var resSprite = Resources.LoadAll<Sprite>(dq.assetName);
        if (resSprite == null)
        {
            Debug.LogError("Failed Load " + dq.type + ":" + dq.assetBundleName + "/" + dq.assetName);
            return;
        }
        dq.callback(resSprite);
    }



    IEnumerator InstantiateSpriteAsync(DownloadQueue dq)
    {
        Debug.Log("InstantiateSpriteAsync");

        // Loads a Texture2D rather than a Sprite, so a sprite covering the whole texture is built
        // below; a null request means the load could not start.
        var request = AssetBundleManager.LoadAssetAsync(dq.assetBundleName, dq.assetName, typeof(Texture2D));
        if (request == null)
        {
            Debug.LogError("Failed Load " + dq.type + ":" + dq.assetBundleName + "/" + dq.assetName);
            yield break;
        }
        // Resumes here only after the nested request has finished loading.
        yield return StartCoroutine(request);

        var tex2D = request.GetAsset<Texture2D>();
        var resSprite = new Sprite[1];

        if(tex2D == null)
        {
            Debug.LogError("Failed Load " + dq.type + ":" + dq.assetBundleName + "/" + dq.assetName);
            yield break;
        }

        resSprite[0] = Sprite.Create(tex2D, new Rect(0, 0, tex2D.width, tex2D.height), center, 1f, 1, SpriteMeshType.Tight);
        resSprite[0].name = dq.assetName;
        dq.callback(resSprite);
    }

    IEnumerator InstantiateSpriteMultiAsync(DownloadQueue dq)
    {
        Debug.Log("InstantiateSpriteMultiAsync");

        var request = AssetBundleManager.LoadAssetAllAsync(dq.assetBundleName, dq.assetName, typeof(Sprite));
        if (request == null)
        {
            Debug.LogError("Failed Load " + dq.type + ":" + dq.assetBundleName + "/" + dq.assetName);
            yield break;
        }
        yield return StartCoroutine(request);
        Debug.Log("DownloadManager GetAssetAll");

        Object[] objects = request.GetAssetAll<Sprite>();
        Debug.Log("DownloadManager O Length" + objects.Length);

        var resSprite = new Sprite[objects.Length];

        for (var i = 0; i < objects.Length; i++)
        {
            // Loaded with type Sprite, so each object casts; an empty result passes an empty array
            // to the callback.
            resSprite[i] = (Sprite)objects[i];
            Debug.Log("sprite" + resSprite[i].name);
        }
        dq.callback(resSprite);
    }

    IEnumerator InstantiateSpriteWWWAsync(DownloadQueue dq)
    {
        Debug.Log("InstantiateSpriteWWWAsync");
        // The using block disposes the WWW when the coroutine leaves it, including on the early
        // failure exit.
        using (WWW www = new WWW(VelriNex.Server.APP_ROOT + "/" + dq.assetName))
        {
            // Wait for download to complete
            yield return www;

            if (www.error != null)
            {
                Debug.LogError("Failed Load " + dq.type + ":" + dq.assetBundleName + "/" + dq.assetName);
                yield break;
            }

            // assign texture
            var tex2D = www.texture;
            var resSprite = new Sprite[1];
            resSprite[0] = Sprite.Create(tex2D, new Rect(0, 0, tex2D.width, tex2D.height), center, 1f, 1, SpriteMeshType.Tight);

            dq.callback(resSprite);
        }
    }
}
