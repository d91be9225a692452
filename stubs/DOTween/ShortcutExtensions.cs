// Stand-in for DOTween (DG.Tweening): the shortcut tweens on Unity components; each tween's target is the component.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        internal static float Snap(float v, bool snapping) { return snapping ? Mathf.Round(v) : v; }
        internal static Vector2 Snap(Vector2 v, bool snapping) { return snapping ? new Vector2(Mathf.Round(v.x), Mathf.Round(v.y)) : v; }
        internal static Vector3 Snap(Vector3 v, bool snapping) { return snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v; }

        internal static TweenerCore<float, float, FloatOptions> Float(object target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return DOTween.Tweener<float, FloatOptions>(target, getter, setter, endValue, duration, DOTween.Lerp);
        }

        internal static TweenerCore<Vector3, Vector3, VectorOptions> Vector(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return DOTween.Tweener<Vector3, VectorOptions>(target, getter, setter, endValue, duration, DOTween.Lerp);
        }

        // Normalized linear blend, taking the shorter way round.
        private static Quaternion Blend(Quaternion a, Quaternion b, float t)
        {
            float sign = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0 ? -1 : 1;
            Quaternion q = new Quaternion(DOTween.Lerp(a.x, sign * b.x, t), DOTween.Lerp(a.y, sign * b.y, t), DOTween.Lerp(a.z, sign * b.z, t), DOTween.Lerp(a.w, sign * b.w, t));
            float length = Mathf.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return new Quaternion(q.x / length, q.y / length, q.z / length, q.w / length);
        }

        private static TweenerCore<Quaternion, Quaternion, QuaternionOptions> Rotation(object target, DOGetter<Quaternion> getter, DOSetter<Quaternion> setter, Quaternion endValue, float duration)
        {
            return DOTween.Tweener<Quaternion, QuaternionOptions>(target, getter, setter, endValue, duration, Blend);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => target.position, v => target.position = Snap(v, snapping), endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => target.localPosition, v => target.localPosition = Snap(v, snapping), endValue, duration);
        }

        public static TweenerCore<float, float, FloatOptions> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Float(target, () => target.localPosition.x, x =>
            {
                Vector3 p = target.localPosition;
                target.localPosition = new Vector3(Snap(x, snapping), p.y, p.z);
            }, endValue, duration);
        }

        public static TweenerCore<float, float, FloatOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Float(target, () => target.localPosition.y, y =>
            {
                Vector3 p = target.localPosition;
                target.localPosition = new Vector3(p.x, Snap(y, snapping), p.z);
            }, endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static TweenerCore<float, float, FloatOptions> DOScaleY(this Transform target, float endValue, float duration)
        {
            return Float(target, () => target.localScale.y, y =>
            {
                Vector3 s = target.localScale;
                target.localScale = new Vector3(s.x, y, s.z);
            }, endValue, duration);
        }

        /// <summary>
        /// This stub takes no RotateMode and always blends quaternions the shorter way. DOTween's
        /// DORotate also takes a RotateMode, Fast by default, and tweens Euler angles.
        /// </summary>
        public static TweenerCore<Quaternion, Quaternion, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration)
        {
            return Rotation(target, () => target.rotation, q => target.rotation = q, Quaternion.Euler(endValue), duration);
        }

        public static TweenerCore<Quaternion, Quaternion, QuaternionOptions> DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            return Rotation(target, () => target.rotation, q => target.rotation = q, endValue, duration);
        }

        public static TweenerCore<Quaternion, Quaternion, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            return Rotation(target, () => target.localRotation, q => target.localRotation = q, Quaternion.Euler(endValue), duration);
        }

        public static TweenerCore<Quaternion, Quaternion, QuaternionOptions> DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            return Rotation(target, () => target.localRotation, q => target.localRotation = q, endValue, duration);
        }

        public static Tweener DOLookAt(this Transform target, Vector3 towards, float duration)
        {
            // This stub takes no axis constraint or up vector, both of which DOTween's DOLookAt
            // accepts.
            return Rotation(target, () => target.rotation, q => target.rotation = q, Quaternion.LookRotation(towards - target.position), duration);
        }

        public static TweenerCore<float, float, FloatOptions> DOFieldOfView(this Camera target, float endValue, float duration)
        {
            return Float(target, () => target.fieldOfView, v => target.fieldOfView = v, endValue, duration);
        }

        public static TweenerCore<float, float, FloatOptions> DOFarClipPlane(this Camera target, float endValue, float duration)
        {
            return Float(target, () => target.farClipPlane, v => target.farClipPlane = v, endValue, duration);
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }
    }

    public static class ShortcutExtensions43
    {
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return ShortcutExtensions46.Fade(target, () => target.color, c => target.color = c, endValue, duration);
        }
    }

    public static class ShortcutExtensions46
    {
        internal static TweenerCore<Color, Color, ColorOptions> Fade(object target, DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            // Only the alpha moves: the other channels are read again at each step.
            return DOTween.Tweener<Color, ColorOptions>(target, getter, c =>
            {
                Color now = getter();
                setter(new Color(now.r, now.g, now.b, c.a));
            }, new Color(0, 0, 0, endValue), duration, DOTween.Lerp);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Graphic target, float endValue, float duration)
        {
            return Fade(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return ShortcutExtensions.Float(target, () => target.alpha, a => target.alpha = a, endValue, duration);
        }

        public static TweenerCore<float, float, FloatOptions> DOFillAmount(this Image target, float endValue, float duration)
        {
            return ShortcutExtensions.Float(target, () => target.fillAmount, v => target.fillAmount = v, endValue, duration);
        }

        public static TweenerCore<float, float, FloatOptions> DOValue(this Slider target, float endValue, float duration, bool snapping = false)
        {
            return ShortcutExtensions.Float(target, () => target.value, v => target.value = ShortcutExtensions.Snap(v, snapping), endValue, duration);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.Tweener<Vector2, VectorOptions>(target, () => target.anchoredPosition, v => target.anchoredPosition = ShortcutExtensions.Snap(v, snapping), endValue, duration, DOTween.Lerp);
        }

        public static TweenerCore<float, float, FloatOptions> DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return ShortcutExtensions.Float(target, () => target.anchoredPosition.x, x => target.anchoredPosition = new Vector2(ShortcutExtensions.Snap(x, snapping), target.anchoredPosition.y), endValue, duration);
        }

        public static TweenerCore<float, float, FloatOptions> DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return ShortcutExtensions.Float(target, () => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, ShortcutExtensions.Snap(y, snapping)), endValue, duration);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.Tweener<Vector2, VectorOptions>(target, () => target.sizeDelta, v => target.sizeDelta = ShortcutExtensions.Snap(v, snapping), endValue, duration, DOTween.Lerp);
        }
    }
}
