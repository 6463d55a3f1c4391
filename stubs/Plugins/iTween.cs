// Plain stand-in for the iTween plug-in (tweens of position, rotation and scale): not its code; written from how src/ calls it.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { easeInSine, easeInCirc, easeInOutCirc, easeOutBack, easeInOutBack, easeOutElastic }

    public enum LoopType { none, pingPong }

    private enum Kind { Move, Rotate, ScaleAdd, ScaleFrom }

    private Kind _kind;
    private Hashtable _args;
    private float _time;
    private float _delay;
    private bool _isLocal;
    private EaseType _easeType;
    private LoopType _loopType;
    private bool _started;
    private bool _reverse;
    private float _elapsed;
    private Vector3 _from;
    private Vector3 _to;
    private Vector3 _applied;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable(args.Length / 2);
        // An odd trailing argument is silently dropped here, whereas iTween's Hash logs an error
        // and returns null for an odd count.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Move);
    }

    public static void RotateAdd(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Rotate);
    }

    public static void ScaleAdd(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.ScaleAdd);
    }

    public static void ScaleFrom(GameObject target, Hashtable args)
    {
        iTween tween = Launch(target, args, Kind.ScaleFrom);
        tween._to = target.transform.localScale;
        // This stub reads only the "scale" key, so a missing key throws on the cast; iTween's
        // ScaleFrom also accepts x, y and z.
        target.transform.localScale = (Vector3)tween._args["scale"];
    }

    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            tween.enabled = false;
            Destroy(tween);
        }
    }

    private static iTween Launch(GameObject target, Hashtable args, Kind kind)
    {
        iTween tween = target.AddComponent<iTween>();
        tween._kind = kind;
        tween._args = new Hashtable(args, System.StringComparer.OrdinalIgnoreCase);
        tween._time = tween.Number("time", 1f);
        tween._delay = tween.Number("delay", 0f);
        tween._isLocal = (bool)(tween._args["islocal"] ?? false);
        // With no easetype given, this stub uses easeInOutCirc, while iTween's default ease is
        // easeOutExpo.
        tween._easeType = (EaseType)(tween._args["easetype"] ?? EaseType.easeInOutCirc);
        tween._loopType = (LoopType)(tween._args["looptype"] ?? LoopType.none);
        return tween;
    }

    private float Number(string key, float fallback)
    {
        return _args.Contains(key) ? System.Convert.ToSingle(_args[key]) : fallback;
    }

    private void Begin()
    {
        switch (_kind)
        {
            case Kind.Move:
                _from = _isLocal ? transform.localPosition : transform.position;
                // Only x, y and z are read here; iTween's MoveTo also accepts a "position" or
                // "path" argument.
                _to = new Vector3(Number("x", _from.x), Number("y", _from.y), Number("z", _from.z));
                break;
            case Kind.Rotate:
                _from = Vector3.zero;
                _to = (Vector3)_args["amount"];
                _applied = Vector3.zero;
                break;
            case Kind.ScaleAdd:
                _from = transform.localScale;
                _to = _from + (Vector3)_args["amount"];
                break;
            case Kind.ScaleFrom:
                _from = transform.localScale;
                break;
        }
    }

    private void Apply(float eased)
    {
        Vector3 value = _from + (_to - _from) * eased;
        switch (_kind)
        {
            case Kind.Move:
                if (_isLocal)
                {
                    transform.localPosition = value;
                }
                else
                {
                    transform.position = value;
                }
                break;
            case Kind.Rotate:
                transform.Rotate(value - _applied);
                _applied = value;
                break;
            default:
                transform.localScale = value;
                break;
        }
    }

    private void Update()
    {
        _elapsed += Time.deltaTime;
        if (!_started)
        {
            if (_elapsed < _delay)
            {
                return;
            }
            _started = true;
            _elapsed -= _delay;
            Begin();
        }
        float t = _time > 0f ? Mathf.Clamp01(_elapsed / _time) : 1f;
        Apply(Ease(_reverse ? 1f - t : t));
        if (t < 1f)
        {
            return;
        }
        _elapsed = _time > 0f ? _elapsed - _time : 0f;
        switch (_loopType)
        {
            case LoopType.none:
                enabled = false;
                Destroy(this);
                break;
            case LoopType.pingPong:
                _reverse = !_reverse;
                break;
        }
        if (_args.Contains("oncomplete"))
        {
            GameObject target = _args.Contains("oncompletetarget") ? (GameObject)_args["oncompletetarget"] : gameObject;
            target.SendMessage((string)_args["oncomplete"], _args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
        }
    }

    private float Ease(float t)
    {
        switch (_easeType)
        {
            case EaseType.easeInSine:
                return 1f - Mathf.Cos(t * Mathf.PI / 2f);
            case EaseType.easeInCirc:
                return 1f - Mathf.Sqrt(1f - t * t);
            case EaseType.easeInOutCirc:
                return t < 0.5f
                    ? (1f - Mathf.Sqrt(1f - 4f * t * t)) / 2f
                    : (Mathf.Sqrt(1f - (2f * t - 2f) * (2f * t - 2f)) + 1f) / 2f;
            case EaseType.easeOutBack:
                float s = 1.70158f;
                float u = t - 1f;
                return 1f + u * u * ((s + 1f) * u + s);
            case EaseType.easeInOutBack:
                float k = 1.70158f * 1.525f;
                float v = 2f * t;
                return v < 1f
                    ? v * v * ((k + 1f) * v - k) / 2f
                    : ((v - 2f) * (v - 2f) * ((k + 1f) * (v - 2f) + k) + 2f) / 2f;
            default:
                return t <= 0f || t >= 1f ? t : Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * 10f - 0.75f) * (2f * Mathf.PI / 3f)) + 1f;
        }
    }
}
