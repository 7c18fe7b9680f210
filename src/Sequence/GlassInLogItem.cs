/*
 * Plain record pairing a recipe id and name with a layer number and a description text, filled by
 * the constructor and writable afterwards.
 */
namespace AuroraUIComponent.Sequence
{
    public class GlassInLogItem
    {
        public int RecipeId { get; set; }
        public string RecipeName { get; set; }
        public int LayerNum { get; set; }
        public string Desc { get; set; }

        public GlassInLogItem(int recipeId, string recipeName, int layerNum, string desc)
        {
            RecipeId = recipeId;
            RecipeName = recipeName;
            LayerNum = layerNum;
            Desc = desc;
        }
    }
}
