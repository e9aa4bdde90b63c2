/*
 * The project settings and the three scenes, handed to the stand-in's SceneManager. Scenes are
 * not files here: each is built in code by its builder.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    public static class Scenes
    {
        public const int DragRestrictionLayer = 8;
        public const int ShapeCollisionLayer = 9;
        public const int GroundLayer = 10;
        public const int ShapeFreefallLayer = 12;
        public const int ShapeBoundsLayer = 13;

        public static void RegisterAll()
        {
            // Layers the scripts name (DraggableObject, MultiTouchDragableObject) or set by number (Shape).
            Host.SetLayerName(DragRestrictionLayer, "DragRestriction");
            Host.SetLayerName(ShapeCollisionLayer, "ShapeCollision");
            Host.SetLayerName(GroundLayer, "Ground");
            Host.SetLayerName(ShapeFreefallLayer, "ShapeFreefall");
            Host.SetLayerName(ShapeBoundsLayer, "ShapeBounds");
            // A shape matched to its hole falls through everything; a shape's bounds box is only a size.
            for (int layer = 0; layer < 32; layer++)
            {
                Physics.IgnoreLayerCollision(ShapeFreefallLayer, layer, true);
                Physics.IgnoreLayerCollision(ShapeBoundsLayer, layer, true);
            }

            SceneManager.Register("LoadingScreen", LoadingScreenBuilder.Build);
            SceneManager.Register("MainMenu", MainMenuBuilder.Build);
            SceneManager.Register("GameScene", GameSceneBuilder.Build);
        }
    }
}
