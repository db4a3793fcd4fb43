using Jalnetro.Characters;
using Jalnetro.GIF;
using Jalnetro.Resources;
using UnityEngine;
using UnityEngine.UI;
using Utils.AssetManagement;

namespace Example
{
    /// <summary>
    /// The GIF and movie jobs. "gif": "GifGenerator" and "DoubleGifGenerator" (the host's messages), the
    /// native and replay cameras they switch off, the movie-maker prefab they instantiate, CharacterSpawner
    /// with the male and female templates, the double-character prefab (PackageScenes') and "ResourceManager"
    /// (the default profiles CharacterProfile falls back to, and AssetLoader for the profile's assets that a new
    /// user is assembled from). "movie": the movie maker itself in the scene, so that its "MovieGenerator" and
    /// "DoubleMovieGenerator" take their own calls and keys.
    /// </summary>
    public static class GifScenes
    {
        [Scene("gif")]
        private static void Gif()
        {
            GameObject doubleCharacter = Common();
            GameObject maker = Art.Prefab(MovieMaker(doubleCharacter));
            GameObject nativeCamera = CameraObject("NativeCamera"), replayCamera = CameraObject("ReplayCamera");

            var gif = new GameObject("GifGenerator").AddComponent<GifGenerator>();
            var doubleGif = new GameObject("DoubleGifGenerator").AddComponent<DoubleGifGenerator>();
            gif.mDoubleGifGenerator = doubleGif;
            gif.nativeCamera = nativeCamera;
            gif.replayCam = replayCamera;
            gif.mMP4MakerPrefab = maker;
            doubleGif.mGifGenerator = gif;
            doubleGif.nativeCamera = nativeCamera;
            doubleGif.replayCam = replayCamera;
            doubleGif.mMP4MakerPrefab = maker;
            doubleGif.doubleCharacterPre = doubleCharacter;
        }

        [Scene("movie")]
        private static void Movie()
        {
            MovieMaker(Common());
        }

        /// <summary>ResourceManager with AssetLoader, CharacterSpawner with both templates, and the double-character prefab.</summary>
        private static GameObject Common()
        {
            var resources = new GameObject("ResourceManager");
            resources.AddComponent<AssetLoader>();
            resources.AddComponent<ResourceManager>().defaultProfiles = new[]
            {
                DownloadScenes.Profile("Default Profile Male"), DownloadScenes.Profile("Default Profile Female")
            };
            // The user templates: InitAssembleCharacter for their sex.
            Characters.Spawner(PackageScenes.Mine(Sex.male), PackageScenes.Mine(Sex.female));
            return Art.Prefab(PackageScenes.DoubleCharacter().gameObject);
        }

        /// <summary>
        /// The movie maker: the 1:1 and 16:9 views (RawImages on a canvas), the movie camera that NatCorder
        /// records, and "MovieGenerator" and "DoubleMovieGenerator" sharing them.
        /// </summary>
        private static GameObject MovieMaker(GameObject doubleCharacter)
        {
            var root = new GameObject("MovieMaker");
            GameObject canvas = Art.Child(root.transform, "Canvas");
            canvas.AddComponent<Canvas>();
            RawImage square = Art.Child(canvas.transform, "Movie1_1").AddComponent<RawImage>();
            RawImage tall = Art.Child(canvas.transform, "Movie16_9").AddComponent<RawImage>();
            Camera camera = Art.Child(root.transform, "MovieCamera").AddComponent<Camera>();
            camera.clearFlags = CameraClearFlags.SolidColor;
            camera.backgroundColor = Color.white;

            var movie = Art.Child(root.transform, "MovieGenerator").AddComponent<MovieGenerator>();
            movie.movieImage1_1 = square;
            movie.movieImage16_9 = tall;
            movie.mObject1_1 = square.gameObject;
            movie.mObject16_9 = tall.gameObject;
            movie.movieCamera = camera;
            var doubleMovie = Art.Child(root.transform, "DoubleMovieGenerator").AddComponent<DoubleMovieGenerator>();
            doubleMovie.movieImage1_1 = square;
            doubleMovie.movieImage16_9 = tall;
            doubleMovie.mObject1_1 = square.gameObject;
            doubleMovie.mObject16_9 = tall.gameObject;
            doubleMovie.movieCamera = camera;
            doubleMovie.doubleCharacterPre = doubleCharacter;
            return root;
        }

        private static GameObject CameraObject(string name)
        {
            var go = new GameObject(name);
            go.AddComponent<Camera>();
            return go;
        }
    }
}
