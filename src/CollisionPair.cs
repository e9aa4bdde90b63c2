using UnityEngine;

public class CollisionPair
{
    public GameObject gameoObjectOne;

    public GameObject gameObjectTwo;

    /// <summary>
    /// Check if the object contained in the pair are the same that the one from the given pair
    /// </summary>
    /// <param name="otherPair"></param>
    /// <returns></returns>
    public bool ComparePair(CollisionPair otherPair)
    {
        if (gameoObjectOne == otherPair.gameoObjectOne && gameObjectTwo == otherPair.gameObjectTwo)
        {
            return true;
        }

        if (gameoObjectOne == otherPair.gameObjectTwo && gameObjectTwo == otherPair.gameoObjectOne)
        {
            return true;
        }

        return false;
    }
}
