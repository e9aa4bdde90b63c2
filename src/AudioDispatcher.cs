/*
 * Picks and plays game audio: spoken shape and color names in the current language, plus
 * collision, drag, explosion and transformation effects, each handed to SoundManager. One object
 * persists across scene loads and is reached through Instance. LanguageChange loads the spoken
 * lists from Resources, first in Start and then on each language change reported by
 * TranslationManager. The dispatch methods read from those lists by casting the shape or color
 * enum to int. It also keeps a list of shape pairs registered as colliding, so a caller can tell a
 * new contact from one already registered.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioDispatcher : MonoBehaviour
{
    /// <summary>
    /// Indexed by (int)GroundTypes in DispatchShapeToFloorCollision, so the inspector order must
    /// follow the enum order and cover every value used.
    /// </summary>
    [SerializeField]
    private AudioList[] floorCollisionSFXAudioLists;

    /// <summary>
    /// Indexed by (int)GroundTypes in GetDragAudioClip, with the same ordering rule as the floor
    /// collision lists.
    /// </summary>
    [SerializeField]
    private AudioList[] dragSFXAudioListByFloorTypes;

    /// <summary>
    /// Spoken shape names indexed by (int)ShapeType; null until Start calls LanguageChange, which
    /// replaces it on every language change.
    /// </summary>
    private AudioList shapeAudios;
    /// <summary>
    /// Spoken color names indexed by (int)ShapeColor, loaded and replaced together with
    /// shapeAudios.
    /// </summary>
    private AudioList colorAudios;
    /// <summary>
    /// Loaded only by the Chinese branch of LanguageChange, and read with either a shape or a color
    /// index.
    /// </summary>
    private AudioList otherAudios;
    /// <summary>
    /// Null sends ShapeAndColorCoroutine to two separate clips; when set, one clip per color and
    /// shape pair is read from it.
    /// </summary>
    private AudioList compositeAudios; // Contains the shape+color for languages supporting this; Like Spanish, German, ...

    /// <summary>
    /// Pairs currently registered as colliding; matching ignores order because ComparePair accepts
    /// either arrangement.
    /// </summary>
    private List<CollisionPair> registeredShapeCollision = new List<CollisionPair>();

    /// <summary>
    /// Loaded from Resources in Start and used for shape-to-shape hits.
    /// </summary>
    private AudioList basicShapeCollisionSFX;
    private AudioList basicFloorCollisionSFX;

    [SerializeField]
    private AudioList explosionClips;
    [SerializeField]
    private AudioList colorTransformationClips;
    [SerializeField]
    private AudioList shapeTransformationClips;

    private static AudioDispatcher instance;

    /// <summary>
    /// Falls back to a scene search when read before any Awake has stored an instance.
    /// </summary>
    public static AudioDispatcher Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<AudioDispatcher>();
            }

            return instance;
        }
    }

    private void Awake()
    {
        // DontDestroyOnLoad runs before the duplicate check, so the first instance survives scene
        // loads, and a later copy finds instance already set and destroys itself.
        DontDestroyOnLoad(gameObject);

        if (instance == null)
        {
            instance = this;
        }
        else
        {
            DestroyObject(gameObject);
        }

    }

    private void Start()
    {
        // LanguageChange runs before the observer is added, so the lists are loaded once for the
        // current language and again on each later change.
        LanguageChange();

        basicShapeCollisionSFX = Resources.Load<AudioList>("SFXSoundLists/BasicShapeCollisionSFX");

        basicFloorCollisionSFX = Resources.Load<AudioList>("SFXSoundLists/BasicShapeToFloorSFX");

        TranslationManager.Instance.AddLanguageChangedObserver(LanguageChange);
    }

    public void DispatchShapeAudio(ShapeType shapeType)
    {
        // The spoken lists start null, so dispatching needs Start to have run, and the enum value
        // must be a valid index into the loaded list.
        SoundManager.Instance.PlaySoundEliminateSpatialBlend(shapeAudios.audios[((int)shapeType)]);
    }

    public void DispatchColorAudio(ShapeColor shapeColor)
    {
        SoundManager.Instance.PlaySoundEliminateSpatialBlend(colorAudios.audios[((int)shapeColor)]);
    }

    /// <summary>
    /// Both this and the next method read otherAudios, once with a shape index and once with a
    /// color index.
    /// </summary>
    public void DispatchOtherAudioAsShape(ShapeType shapeType)
    {
        SoundManager.Instance.PlaySoundEliminateSpatialBlend(otherAudios.audios[((int)shapeType)]);
    }

    public void DispatchOtherAudioAsColor(ShapeColor shapeColor)
    {
        SoundManager.Instance.PlaySoundEliminateSpatialBlend(otherAudios.audios[((int)shapeColor)]);
    }

    public void DispatchShapeAndColorAudio(ShapeType shapeType, ShapeColor shapeColor)
    {
        // Runs as a coroutine because some languages play two clips with a timed gap between them.
        StartCoroutine(ShapeAndColorCoroutine(shapeType, shapeColor));
    }

    /// <summary>
    /// Register a collision between two shapes
    /// </summary>
    /// <param name="gameObjectOne"></param>
    /// <param name="gameObjectTwo"></param>
    /// <returns> Returns true if the collision was successfully registered, false otherwise </returns>
    public bool RegisterCollision(GameObject gameObjectOne, GameObject gameObjectTwo)
    {
        // Check if the collision is already registered

        CollisionPair pair = new CollisionPair
        {
            gameObjectOne = gameObjectOne,
            gameObjectTwo = gameObjectTwo
        };

        // Exists goes through ComparePair, so registering (B, A) after (A, B) returns false and
        // each unordered pair is stored at most once.
        if (registeredShapeCollision.Exists(e => e.ComparePair(pair)))
        {
            return false;
        }
        else
        {
            registeredShapeCollision.Add(pair);

            return true;
        }
    }

    /// <summary>
    /// Unregister a collision between two objects
    /// </summary>
    /// <param name="gameObjectOne"></param>
    /// <param name="gameObjectTwo"></param>
    public void UnregisterCollision(GameObject gameObjectOne, GameObject gameObjectTwo)
    {
        CollisionPair pair = new CollisionPair
        {
            gameObjectOne = gameObjectOne,
            gameObjectTwo = gameObjectTwo
        };

        // Find swaps the probe for the stored instance because List.Remove matches CollisionPair
        // by reference and the fresh probe would never match; with no match Find returns null and
        // Remove drops nothing.
        pair = registeredShapeCollision.Find(e => e.ComparePair(pair));

        if (registeredShapeCollision != null)
        {
            registeredShapeCollision.Remove(pair);
        }
    }

    /// <summary>
    /// Only volume affects the result: a random clip from the list loaded in Start is played.
    /// </summary>
    public void DispatchShapeToShapeCollision(float volume, ShapeMaterial shapeOneMaterial = ShapeMaterial.Wood, ShapeMaterial shapeTwoMaterial = ShapeMaterial.Wood)
    {
        // For now, we do not take into account the material of the shape but it might be a good idea to add it in the future
        SoundManager.Instance.PlaySound(basicShapeCollisionSFX.GetRandomAudio(), volume);
    }

    /// <summary>
    /// The clip list is chosen by casting groundType to int, so the enum's third member reads index
    /// 2; the shape material is not used.
    /// </summary>
    public void DispatchShapeToFloorCollision(ShapeMaterial shapeOneMaterial = ShapeMaterial.Wood, GroundTypes groundType = GroundTypes.Wood)
    {
        // For now, we do not take into account the material of the shape nor the ground but it might be a good idea to add it in the future
        SoundManager.Instance.PlaySound(floorCollisionSFXAudioLists[((int)groundType)].GetRandomAudio());
    }

    /// <summary>
    /// This and the two methods after it each play a random clip from a list assigned in the
    /// inspector.
    /// </summary>
    public void DispatchExplosionSound()
    {
        SoundManager.Instance.PlaySound(explosionClips.GetRandomAudio());
    }

    public void DispatchColorTransformationSound()
    {
        SoundManager.Instance.PlaySound(colorTransformationClips.GetRandomAudio());
    }

    public void DispatchShapeTransformationSound()
    {
        SoundManager.Instance.PlaySound(shapeTransformationClips.GetRandomAudio());
    }

    /// <summary>
    /// Unloads the four current lists, then loads the lists for the code from TranslationManager,
    /// falling back to English for any code not listed.
    /// </summary>
    public void LanguageChange()
    {
        // need to unload the ones that gets unload when loading the other ones
        Resources.UnloadAsset(shapeAudios);
        Resources.UnloadAsset(colorAudios);
        Resources.UnloadAsset(otherAudios);
        Resources.UnloadAsset(compositeAudios);

        // determine audios files to be used
        if (TranslationManager.Instance.GetLanguageCode() == "fr")
        {
            // French loads only shape and color lists; ShapeAndColorCoroutine tests for French
            // before it looks at compositeAudios.
            shapeAudios = Resources.Load<AudioList>("SpokenSoundLists/FrenchShapes");
            colorAudios = Resources.Load<AudioList>("SpokenSoundLists/FrenchColors");
        }
        else if (TranslationManager.Instance.GetLanguageCode() == "zh")
        {
            shapeAudios = Resources.Load<AudioList>("SpokenSoundLists/ChineseSimplifiedShapes");
            colorAudios = Resources.Load<AudioList>("SpokenSoundLists/ChineseSimplifiedColors");
            // Chinese is the only branch that loads otherAudios, which the coroutine plays ahead
            // of the shape name.
            otherAudios = Resources.Load<AudioList>("SpokenSoundLists/ChineseSimplifiedColorsWithParticle");
        }
        else if (TranslationManager.Instance.GetLanguageCode() == "de")
        {
            shapeAudios = Resources.Load<AudioList>("SpokenSoundLists/GermanShapes");
            colorAudios = Resources.Load<AudioList>("SpokenSoundLists/GermanColors");
            // From here on each language also loads a composites list, which makes
            // ShapeAndColorCoroutine play one combined clip.
            compositeAudios = Resources.Load<AudioList>("SpokenSoundLists/GermanComposites");
        }
        else if (TranslationManager.Instance.GetLanguageCode() == "es")
        {
            shapeAudios = Resources.Load<AudioList>("SpokenSoundLists/SpanishShapes");
            colorAudios = Resources.Load<AudioList>("SpokenSoundLists/SpanishColors");
            compositeAudios = Resources.Load<AudioList>("SpokenSoundLists/SpanishComposites");
        }
        else if (TranslationManager.Instance.GetLanguageCode() == "it")
        {
            shapeAudios = Resources.Load<AudioList>("SpokenSoundLists/ItalianShapes");
            colorAudios = Resources.Load<AudioList>("SpokenSoundLists/ItalianColors");
            compositeAudios = Resources.Load<AudioList>("SpokenSoundLists/ItalianComposites");
        }
        else if (TranslationManager.Instance.GetLanguageCode() == "ja")
        {
            shapeAudios = Resources.Load<AudioList>("SpokenSoundLists/JapaneseShapes");
            colorAudios = Resources.Load<AudioList>("SpokenSoundLists/JapaneseColors");
            compositeAudios = Resources.Load<AudioList>("SpokenSoundLists/JapaneseComposites");
        }
        else if (TranslationManager.Instance.GetLanguageCode() == "ko")
        {
            shapeAudios = Resources.Load<AudioList>("SpokenSoundLists/KoreanShapes");
            colorAudios = Resources.Load<AudioList>("SpokenSoundLists/KoreanColors");
            compositeAudios = Resources.Load<AudioList>("SpokenSoundLists/KoreanComposites");
        }
        else if (TranslationManager.Instance.GetLanguageCode() == "nl")
        {
            shapeAudios = Resources.Load<AudioList>("SpokenSoundLists/DutchShapes");
            colorAudios = Resources.Load<AudioList>("SpokenSoundLists/DutchColors");
            compositeAudios = Resources.Load<AudioList>("SpokenSoundLists/DutchComposites");
        }
        else if (TranslationManager.Instance.GetLanguageCode() == "pt")
        {
            shapeAudios = Resources.Load<AudioList>("SpokenSoundLists/PortugueseShapes");
            colorAudios = Resources.Load<AudioList>("SpokenSoundLists/PortugueseColors");
            compositeAudios = Resources.Load<AudioList>("SpokenSoundLists/PortugueseComposites");
        }
        else if (TranslationManager.Instance.GetLanguageCode() == "ru")
        {
            shapeAudios = Resources.Load<AudioList>("SpokenSoundLists/RussianShapes");
            colorAudios = Resources.Load<AudioList>("SpokenSoundLists/RussianColors");
            compositeAudios = Resources.Load<AudioList>("SpokenSoundLists/RussianComposites");
        }
        else if (TranslationManager.Instance.GetLanguageCode() == "sv")
        {
            shapeAudios = Resources.Load<AudioList>("SpokenSoundLists/SwedishShapes");
            colorAudios = Resources.Load<AudioList>("SpokenSoundLists/SwedishColors");
            compositeAudios = Resources.Load<AudioList>("SpokenSoundLists/SwedishComposites");
        }
        else if (TranslationManager.Instance.GetLanguageCode() == "tr")
        {
            shapeAudios = Resources.Load<AudioList>("SpokenSoundLists/TurkishShapes");
            colorAudios = Resources.Load<AudioList>("SpokenSoundLists/TurkishColors");
            compositeAudios = Resources.Load<AudioList>("SpokenSoundLists/TurkishComposites");
        }
        else
        {
            // switch for English by default
            shapeAudios = Resources.Load<AudioList>("SpokenSoundLists/EnglishShapes");
            colorAudios = Resources.Load<AudioList>("SpokenSoundLists/EnglishColors");
            // Setting null here sends English to the color-then-shape sequence in
            // ShapeAndColorCoroutine.
            compositeAudios = null;
        }
    }

    /// <summary>
    /// The list is chosen by the ground index alone and one random clip from it is returned;
    /// shapeMaterial is not read.
    /// </summary>
    public AudioClip GetDragAudioClip(GroundTypes groundMaterial = GroundTypes.Wood, ShapeMaterial shapeMaterial = ShapeMaterial.Wood)
    {
        // We only use the ground for now, we could use the ground and the shape but the result didn't sound as expected
        return dragSFXAudioListByFloorTypes[((int)groundMaterial)].GetRandomAudio();
    }

    /// <summary>
    /// Chooses how to say a shape and color pair: French plays shape then color, a null composite
    /// list plays color then shape, Chinese plays the particle color clip then the shape, and the
    /// rest play one composite clip.
    /// </summary>
    IEnumerator ShapeAndColorCoroutine(ShapeType shapeType, ShapeColor shapeColor)
    {
        if (TranslationManager.Instance.GetLanguageCode() == "fr")
        {
            DispatchShapeAudio(shapeType);

            // The gap is the shape clip's length plus 0.04 s, e.g. a 0.80 s clip waits 0.84 s
            // before the color plays.
            yield return Yielders.Get(shapeAudios.audios[(int)shapeType].length + 0.04f); // 0.04f is an empiric result

            DispatchColorAudio(shapeColor);
        }
        else if (compositeAudios == null) // English, and the languages without a voice of their own
        {
            DispatchColorAudio(shapeColor);

            // The gap is the color clip's length plus 0.03 s, e.g. a 0.60 s clip waits 0.63 s
            // before the shape plays.
            yield return Yielders.Get(colorAudios.audios[(int)shapeColor].length + 0.03f); // 0.03f is an empiric result

            DispatchShapeAudio(shapeType);
        }
        else if (TranslationManager.Instance.GetLanguageCode() == "zh")
        {
            DispatchOtherAudioAsColor(shapeColor);

            // The gap is the shape clip's length minus 0.2 s, e.g. a 1.0 s clip waits 0.8 s before
            // the shape name plays.
            yield return Yielders.Get(shapeAudios.audios[(int)shapeType].length - 0.2f);

            DispatchShapeAudio(shapeType);
        }
        else // We will play the Shape+Color phrase
        {
            // Composite lists are laid out color-major with a stride of 11, so color index 2 with
            // shape index 3 reads entry 2 * 11 + 3 = 25.
            SoundManager.Instance.PlaySoundEliminateSpatialBlend(compositeAudios.audios[((int)shapeColor * 11) + ((int)shapeType)]);
        }
    }
}
