/*
 * Carries setup arguments into a newly loaded scene and lazily builds one global services object.
 * A SceneInitializer holds a SceneArgs; when Unity reports a loaded level, it passes its own
 * GameObject to InitializeScene and then destroys itself, so args must be set before the load.
 * Services builds a tagged GameObject with Audio and Scenes components on first access, and later
 * reads return the same components.
 */
using UnityEngine;
using System;
namespace Cynevik
{
    public abstract class SceneArgs
    {
        public abstract void InitializeScene(GameObject initializer);

        /// <summary>
        /// Shared args whose InitializeScene does nothing, for scenes that need no setup.
        /// </summary>
        public static NoArgs None = new NoArgs();
    }

    public class NoArgs : SceneArgs
    {
        public override void InitializeScene(GameObject initializer)
        { }
    }

    public class SceneInitializer : MonoBehaviour
    {

        [NonSerialized]
        public SceneArgs args;

        public void OnLevelWasLoaded(int level)
        {
            args.InitializeScene(gameObject);
            Destroy(gameObject);
        }

    }

    public static class Services
    {

        const string ServicesName = "GlobalServices";

        static GameObject services;

        static Audio _audio;

        public static Audio audio
        {
            get
            {
                EnsureServicesExist();
                return _audio;
            }
        }

        static Scenes _scenes;

        public static Scenes scenes
        {
            get
            {
                EnsureServicesExist();
                return _scenes;
            }
        }

        //Call this before accessing services if you require them very early in the loading process.
        public static void EnsureServicesExist()
        {
            // Unity's null check is also true for a destroyed object, so a destroyed services
            // object is rebuilt.
            if (services == null)
            {
                CreateServices();
            }
        }

        static void CreateServices()
        {
            services = new GameObject(ServicesName);
            services.tag = ServicesName;
            _audio = services.AddComponent<Audio>();
            _scenes = services.AddComponent<Scenes>();
        }

    }

}
