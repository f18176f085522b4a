// Stand-in for DOTween's enums (DG.Tweening): Ease, LoopType, RotateMode.
namespace DG.Tweening
{
    /// <summary>Ease curves: after Unset and Linear come ten families, each as In, Out, InOut</summary>
    public enum Ease
    {
        /// <summary>
        /// Unlike DOTween, this stub has no Flash eases after InOutBounce.
        /// </summary>
        Unset, Linear,
        InSine, OutSine, InOutSine,
        InQuad, OutQuad, InOutQuad,
        InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart,
        InQuint, OutQuint, InOutQuint,
        InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic,
        InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce
    }

    public enum LoopType
    {
        /// <summary>Each loop starts again from the start value</summary>
        Restart,
        /// <summary>Each loop goes the other way</summary>
        Yoyo,
        /// <summary>Each loop goes on from where the previous one ended</summary>
        Incremental
    }

    public enum RotateMode
    {
        /// <summary>Takes the shortest way to the end angles</summary>
        Fast,
        /// <summary>Goes through every degree between the start and end angles, beyond 360 too</summary>
        FastBeyond360
    }
}
