// Stand-in for UnityEngine.AI.NavMeshAgent (Unity can't be had here): no navmesh; each frame the agent walks straight
// toward its destination at its speed and stops within stoppingDistance.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        Vector3 target;
        public float speed { get; set; } = 3.5f;
        public float stoppingDistance { get; set; }
        public bool isStopped { get; set; }
        public bool hasPath { get; private set; }
        public bool pathPending => false;
        public bool isOnNavMesh => gameObject.activeInHierarchy && enabled;
        public Vector3 velocity { get; set; }
        public float remainingDistance { get { float d = hasPath ? Vector3.Distance(transform.position, target) : 0f; return d - stoppingDistance < 1e-3f ? System.Math.Min(d, stoppingDistance) : d; } }

        public Vector3 destination { get => hasPath ? target : transform.position; set => SetDestination(value); }
        public bool SetDestination(Vector3 target) { this.target = target; hasPath = true; return true; }
        public bool Warp(Vector3 newPosition) { transform.position = newPosition; hasPath = false; velocity = Vector3.zero; return true; }

        internal void Tick(float dt)
        {
            if (!hasPath || isStopped || dt <= 0) { velocity = Vector3.zero; return; }
            var to = target - transform.position;
            float dist = to.magnitude;
            if (dist <= stoppingDistance + 1e-3f || dist < 1e-4f) { velocity = Vector3.zero; return; }
            float step = System.Math.Min(speed * dt, dist);   // as Unity's agent: at speed until within stoppingDistance
            var dir = to / dist;
            transform.position += dir * step;
            velocity = dir * (step / dt);
        }
    }
}
