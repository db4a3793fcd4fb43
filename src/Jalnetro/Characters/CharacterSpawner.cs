/*
 * Builds character instances from one of two serialized prefabs, chosen by sex, and keeps the
 * single user character in the static Character.user slot. CreateUser reuses an existing user, or
 * builds one through CreateTemplate from the profile's sex and selected features. DestroyUser
 * tears the user down and clears the slot, so the next CreateUser builds a new one.
 */
namespace Jalnetro.Characters
{
    using Jalnetro.Resources;
    using UnityEngine;

    public class CharacterSpawner : Utils.MonoSingleton<CharacterSpawner>
    {
        [SerializeField]
        private Character maleTemplatePrefab;

        [SerializeField]
        private Character femaleTemplatePrefab;

        // Use this for initialization
        private void Start()
        {
            // These checks only report missing prefabs; CreateTemplate still runs later and
            // returns null for the missing sex.
            if(maleTemplatePrefab == null)
            {
                Debug.LogError("Male template prefab is missing!");
            }
            if(femaleTemplatePrefab == null)
            {
                Debug.LogError("Female template prefab is missing!");
            }
        }

        public void DestroyUser()
        {
            Help.DebugLog("DestroyUser invoked");
            if(Character.user!= null)
            {
                Destroy(Character.user.gameObject);
                // Destroy takes effect only later in the frame, so the static reference is cleared
                // here; otherwise CreateUser could hand back the dying object.
                Character.user = null;
            }
            Help.DebugLog("DestroyUser invoked End");
        }
        // Create User Character
        public Character CreateUser()
        {
            // A repeat call returns the same instance, reactivated if it was hidden, instead of
            // building a second one.
            if (Character.user != null)
            {
                Debug.LogWarning("There is already an User instance exist!");
                Character.user.gameObject.SetActive(true);
                return Character.user;
            }

            Character.user = CreateTemplate(0 ,CharacterProfile.instance.sex , CharacterProfile.instance.selectedFeatures);
            Character.user.gameObject.SetActive(true);
            return Character.user;
        }
        // Create template character
        public Character CreateTemplate(int index , Sex sex , FeatureDesc[] initFeatures)
        {
            Character prefab = null;
            // Any sex value other than male gets the female prefab.
            if(sex == Sex.male)
            {
                prefab = maleTemplatePrefab;
            }else
            {
                prefab = femaleTemplatePrefab;
            }
            Character character = null;
            if (prefab!=null)
            {
                character = Instantiate(prefab);
                character.index = index;
                character.features = initFeatures;
                // Assemble starts on the new character itself, and the coroutine runs up to its
                // first yield inside this call; index and features are assigned first so that it
                // already sees them.
                character.StartCoroutine("Assemble");
            }
            else
            {
                Debug.LogError("Load prefab failed");
            }
            return character;
        }



    }
}
