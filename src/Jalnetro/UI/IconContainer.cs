using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalnetro.Resources;

namespace Jalnetro.UI
{
	public abstract class IconContainer<T> : MonoBehaviour where T : Icon
	{
		/// <summary>
		/// The icon prefab.
		/// </summary>
		public T togglePrefab;

		public Icon labelPrefab;
				
		/// <summary>
		/// The toggle group.
		/// </summary>
		protected ToggleGroup toggleGroup;

		/// <summary>
		/// The created game objects.
		/// </summary>
		protected List<GameObject> createdGameObjects = new List<GameObject>();

		protected Queue<Icon> iconLoadQueue = new Queue<Icon>();

		protected static bool quitting = false;
		
		protected abstract string thumbnailType { get; }

		protected virtual void OnApplicationQuit()
		{
			quitting = true;
		}

		#region Lifecycle

		/// <summary>
		/// This function is called when the object becomes enabled and active.
		/// </summary>
		protected virtual void OnEnable()
		{
			CreateIcons();
		}

		/// <summary>
		/// This function is called when the behaviour becomes disabled or inactive.
		/// </summary>
		protected virtual void OnDisable()
		{
			// Skips teardown while the application quits, when other objects, such as the resource
			// manager, may already be destroyed.
			if (!quitting)
				DestroyIcons();
		}

		/// <summary>
		/// Use this for initialization.
		/// </summary>
		protected virtual void Start()
		{
			if (togglePrefab == null)
				Debug.LogError("Toggle prefab is missing!");

			toggleGroup = GetComponent<ToggleGroup>();
			if (toggleGroup == null)
				Debug.LogError("ToggleGroup is missing!");
			
			// Rebuilds the whole grid whenever the download manifest changes, since the list of
			// thumbnail IDs may differ.
			Utils.MonoSingleton<DownloadManager>.instance.onManifestUpdated.AddListener(RecreateIcons);
		}

		/// <summary>
		/// The download manager outlives the scene, so a destroyed container leaves its event.
		/// </summary>
		protected virtual void OnDestroy()
		{
			if (!quitting)
				Utils.MonoSingleton<DownloadManager>.instance.onManifestUpdated.RemoveListener(RecreateIcons);
		}

		protected virtual void Update()
		{
			// Thumbnails load at most one per frame, so a large grid spreads its loading cost over
			// many frames instead of stalling one.
			if (iconLoadQueue.Count == 0)
				return;

			Icon icon = iconLoadQueue.Dequeue();
			Utils.AssetManagement.LoadTask task = Utils.MonoSingleton<ResourceManager>.instance.LoadThumbnail(icon.iconAssetID);

			if (task != null)
			{
				if (task.success)
				{
					icon.OnLoaded(task, true);
				}
				else
				{
					Debug.LogError("Load asset failed, asset ID : " + icon.iconAssetID);
				}
			}
			else
			{
				Debug.LogError("Create load task failed, asset ID : " + icon.iconAssetID);
			}
		}

		#endregion

		#region Control

		protected virtual void CreateIcons()
		{
			StartCoroutine(CreateIconsWithDelay());
		}

		protected virtual void DestroyIcons()
		{
			// Clears the queue first so Update never loads a thumbnail for an icon that is about
			// to be destroyed.
			iconLoadQueue.Clear();

			foreach(GameObject go in createdGameObjects)
			{
				Destroy(go);
			}

			createdGameObjects.Clear();

			Utils.MonoSingleton<ResourceManager>.instance.UnloadThumbnails();
		}

		protected void RecreateIcons()
		{
			// A hidden container has no icons; OnEnable creates them when it is shown.
			if (!isActiveAndEnabled)
				return;

			StopAllCoroutines();
			DestroyIcons();
			CreateIcons();
		}

		#endregion

		protected virtual IEnumerator CreateIconsWithDelay()
		{
			// Waits one frame before reading the thumbnail list, so spawning runs after Start has
			// fetched the toggle group on the first enable.
			yield return null;

			string[] thumbnailIDs = Utils.MonoSingleton<ResourceManager>.instance.GetThumbnailIDs(thumbnailType);

			Icon icon = null;
			Icon prefab = null;
			foreach (string id in thumbnailIDs)
			{
				prefab = GetIconPrefab(id);
				if (prefab != null)
				{
				    icon = Utils.MonoSingleton<Utils.ObjectPool>.instance.Spawn<Icon>(prefab.gameObject);
				    icon.Setup(id, toggleGroup, iconLoadQueue);
				    createdGameObjects.Add(icon.gameObject);
				}
				else
				{
					Debug.LogError("Icon prefab is missing during creation");
				}
			}

			MixedLayoutGroup layout = GetComponent<MixedLayoutGroup>();
			if (layout != null)
			{
			    // Refreshes the layout once, after every icon has been spawned, rather than once
			    // per icon.
			    layout.UpdateLayout();
			}
		}

		protected virtual Icon GetIconPrefab(string iconAssetID)
		{
			Icon icon = null;
			// IDs under the label path get the label prefab; every other ID gets the toggle
			// prefab.
			if (iconAssetID.StartsWith("ui/thumbnail_label/"))
			{
				icon = labelPrefab;
			}
			else
			{
				icon = togglePrefab;
			}

			return icon;
		}
	}
}
