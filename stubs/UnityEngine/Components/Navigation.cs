// Plain stand-in for the Unity engine (UnityEngine): NavMeshAgent (moves straight toward its destination each frame; a new path is pending for the rest of the frame it was asked in) and NavMeshObstacle. Not Unity's code; written from how src/ calls it.
namespace UnityEngine
{
    public class NavMeshAgent : Behaviour
    {
        private Vector3 _destination;
        private bool _hasPath;
        private int _pathFrame = -1;

        public float speed { get; set; } = 3.5f;
        public float stoppingDistance { get; set; }
        public bool updateRotation { get; set; } = true;
        public bool isStopped { get; set; }
        public Vector3 velocity { get; private set; }
        public bool pathPending { get { return _pathFrame == Engine.CurrentFrame; } }

        public Vector3 destination
        {
            get { return _destination; }
            set { SetDestination(value); }
        }

        public float remainingDistance
        {
            get
            {
                if (!_hasPath || pathPending || transform.position == _destination)
                {
                    return 0f;
                }
                return Vector3.Distance(transform.position, _destination);
            }
        }

        public bool SetDestination(Vector3 target)
        {
            _destination = target;
            _hasPath = true;
            _pathFrame = Engine.CurrentFrame;
            isStopped = false;
            // Always true here, while Unity returns false when the destination request fails.
            return true;
        }

        public void Stop()
        {
            isStopped = true;
            velocity = Vector3.zero;
        }

        public void Resume()
        {
            isStopped = false;
        }

        void Update()
        {
            if (!_hasPath || isStopped || Time.deltaTime <= 0f)
            {
                velocity = Vector3.zero;
                return;
            }
            Vector3 position = transform.position;
            Vector3 toTarget = _destination - position;
            float step = speed * Time.deltaTime;
            // Moves in a straight line at full speed and ignores stoppingDistance, unlike Unity,
            // whose agent follows a path over the NavMesh, accelerates and stops within
            // stoppingDistance.
            Vector3 next = toTarget.magnitude <= step ? _destination : position + toTarget.normalized * step;
            velocity = (next - position) / Time.deltaTime;
            Vector3 flat = new Vector3(toTarget.x, 0f, toTarget.z);
            if (updateRotation && flat.sqrMagnitude > 0f)
            {
                transform.rotation = Quaternion.LookRotation(flat);
            }
            transform.position = next;
        }
    }

    public class NavMeshObstacle : Behaviour
    {
        public bool carving { get; set; }
    }
}
