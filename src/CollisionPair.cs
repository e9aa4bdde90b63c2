using UnityEngine;

public class CollisionPair
{
    public GameObject gameObjectOne;

    public GameObject gameObjectTwo;

    /// <summary>
    /// Check if the object contained in the pair are the same that the one from the given pair
    /// </summary>
    /// <param name="otherPair"></param>
    /// <returns></returns>
    public bool ComparePair(CollisionPair otherPair)
    {
        if (gameObjectOne == otherPair.gameObjectOne && gameObjectTwo == otherPair.gameObjectTwo)
        {
            return true;
        }

        if (gameObjectOne == otherPair.gameObjectTwo && gameObjectTwo == otherPair.gameObjectOne)
        {
            return true;
        }

        return false;
    }
}
