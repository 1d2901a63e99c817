using System;
using GTA;
using GTA.Math;
using GTA.Native;

namespace AirFleet
{
    public static class Utils
    {
        /// <summary>
        /// The model's bounding box, minimum then maximum, as the game reports it.
        /// </summary>
        public static Tuple<Vector3, Vector3> GetDimensions(Model model)
        {
            var minimum = new OutputArgument();
            var maximum = new OutputArgument();
            Function.Call(Hash.GET_MODEL_DIMENSIONS, model.Hash, minimum, maximum);
            return Tuple.Create(minimum.GetResult<Vector3>(), maximum.GetResult<Vector3>());
        }
    }
}
