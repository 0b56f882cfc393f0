// Stand-in for Unity's NavMesh agent: no mesh, it walks straight toward its destination over the
// ground at its speed, facing where it goes.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public Vector3 destination;
        public bool isStopped;
        public Vector3 velocity { get; private set; }

        private void Update()
        {
            Vector3 toGo = destination - transform.position;
            toGo.y = 0f;
            if (isStopped || toGo.magnitude < 1e-3f)
            {
                velocity = Vector3.zero;
                return;
            }
            Vector3 step = toGo.magnitude <= speed * Time.deltaTime ? toGo : toGo.normalized * (speed * Time.deltaTime);
            transform.position += step;
            transform.forward = toGo;
            velocity = step / Time.deltaTime;
        }

        private void OnDisable() => velocity = Vector3.zero;
    }
}
