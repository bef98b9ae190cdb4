/*
 * Drives an editor-style camera on the object it is attached to. The first LateUpdate creates an
 * invisible cube as the pivot and aims the camera at it. With Alt held or _Hold_Alt set, the right
 * button zooms, the left orbits around the pivot, and the middle pans camera and pivot together.
 * Otherwise a left click selects by swapping an object's shared material for the selection
 * material. F moves the camera and pivot to the selection.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;


namespace seltenex.server
{
    class _navigation : MonoBehaviour
    {
        public float zoomSpeed = 1.5f;
        public float panSpeed = 0.5f;
        public float orbitSpeed = 5;
        /// <summary>
        /// Parallel lists: entry i of selectedObjectsMaterial is the original shared material of
        /// selectedObjects[i]. Every add, remove and clear touches both, so the indexes stay
        /// aligned.
        /// </summary>
        private ArrayList selectedObjects = new ArrayList();
        private ArrayList selectedObjectsMaterial = new ArrayList();
        private Material optionalMaterialForSelection;
        /// <summary>
        /// Pivot for the camera: orbit rotates it, zoom and pan move it, and F places it on the
        /// selection.
        /// </summary>
        private GameObject orbitVector;
        private Material materialForSelection;
        public bool _Orbit = true;
        public bool _Pan = true;
        public bool _Zoom = true;
        public bool _Hold_Alt;
        private bool _StartCall;

        private Transform target;
        void StartCall()
        {
            orbitVector = GameObject.CreatePrimitive(PrimitiveType.Cube);
            orbitVector.transform.position = Vector3.zero;
            // At (0, 3, 3) the camera starts about 4.24 units from the pivot at the origin.
            this.transform.position = new Vector3(0, 3, 3);
            this.transform.LookAt(orbitVector.transform.position, Vector3.up);
            orbitVector.GetComponent<Renderer>().enabled = false;

            if (optionalMaterialForSelection)
            {
                materialForSelection = optionalMaterialForSelection;
            }
            else
            {
                materialForSelection = new Material(Shader.Find("Diffuse"));
                materialForSelection.color = Color.green;

            }
        }

        // Called once after all Update functions have been called
        void LateUpdate()
        {
            // Perform things which depend on other calculations
            if (!_StartCall)
            {
                // Runs on the first frame only, before any code below reads the pivot or the
                // selection material.
                StartCall();
                _StartCall = true;
            }

            float x = Input.GetAxis("Mouse X");
            float y = Input.GetAxis("Mouse Y");

            bool _held = false;
            if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))
            {
                _held = true;
            }
            if (_Hold_Alt)
            {
                _held = true;
            }

            if (_held)
            {
                float dist = Vector3.Distance(transform.position, orbitVector.transform.position);

                if (Input.GetMouseButton(1) && _Zoom)
                {

                    // Zoom step grows with distance. Example: zoomSpeed 1.5 at 10 units gives 0.3
                    // per axis unit, while at 100 units the 3 clamps to 2 and it never drops below
                    // 0.1. Horizontal mouse motion drives it, along the camera's own forward.
                    float distFactor = Mathf.Clamp(zoomSpeed * (dist / 50), 0.1f, 2.0f);
                    transform.Translate(Vector3.forward * (x * distFactor));
                    // Inside 3 units the pivot is pushed one unit further along the camera's
                    // forward each frame, so it stays ahead of a camera moving in.
                    if (Vector3.Distance(transform.position, orbitVector.transform.position) < 3)
                    {
                        orbitVector.transform.Translate(Vector3.forward, this.transform);

                    }

                }
                else if (Input.GetMouseButton(0) && _Orbit)
                {

                    // Orbit speed also grows with distance, clamped between 1 and orbitSpeed.
                    // Example: orbitSpeed 5 gives 1 at 10 units, and at 100 units the 10 clamps to
                    // 5.
                    float distFactor = Mathf.Clamp(orbitSpeed * (dist / 50), 1.0f, orbitSpeed);


                    // Parenting the camera to the pivot makes the two rotations carry it around
                    // the pivot. Pitch turns about the pivot's own right axis and yaw about world
                    // up, which keeps the horizon level. Unparenting right after keeps later moves
                    // in the camera's own space.
                    transform.parent = orbitVector.transform;
                    orbitVector.transform.Rotate(Vector3.right * (y * distFactor));
                    orbitVector.transform.Rotate(Vector3.up * (x * distFactor), Space.World);

                    transform.parent = null;

                }

                else if (Input.GetMouseButton(2) && _Pan)
                {
                    // Negated so the scene follows the cursor. The same offsets go to the pivot in
                    // the camera's space, so the distance between them does not change.
                    Vector3 newX = Vector3.right * (x * panSpeed) * -1;
                    Vector3 newY = Vector3.up * (y * panSpeed) * -1;
                    transform.Translate(newX);
                    transform.Translate(newY);

                    orbitVector.transform.Translate(newX, this.transform);
                    orbitVector.transform.Translate(newY, this.transform);

                }

            }
            else
            {

                if (Input.GetMouseButtonDown(0))
                {        // Left mouse button clicked.
                    RaycastHit vHit = new RaycastHit();         // Raycast collision info.
                    Ray vScreenPointRay = this.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);				// Creates a ray from the camera.
                    bool multipleSelect = false;
                    if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift) || Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
                        multipleSelect = true;
                    // Clicks cannot pick anything beyond the camera's far clip plane.
                    float rayLength = this.GetComponent<Camera>().farClipPlane;
                    if (Physics.Raycast(vScreenPointRay, out vHit, rayLength))
                    {	// If it hits.

                        target = vHit.transform;
                        // A plain click clears the selection first, which also restores the
                        // clicked object's material, so it is re-selected below; only Shift or
                        // Ctrl clicks deselect a single object.
                        if (!multipleSelect)
                            deselectAll();
                        if (target.GetComponent<Renderer>())
                        {
                            if (target.GetComponent<Renderer>().sharedMaterial != materialForSelection)
                            {	// If mouse is not already selected.
                                selectedObjects.Add(target.gameObject);
                                selectedObjectsMaterial.Add(target.gameObject.GetComponent<Renderer>().sharedMaterial);
                                target.gameObject.GetComponent<Renderer>().sharedMaterial = materialForSelection;
                            }
                            else
                            {	// If is already selected.
                                int index = selectedObjects.IndexOf(target.gameObject);
                                // An object showing the selection material but missing from the
                                // list is left as it is.
                                if (index == -1)
                                    return;
                                target.gameObject.GetComponent<Renderer>().sharedMaterial = (Material)selectedObjectsMaterial[index];
                                selectedObjects.RemoveAt(index);
                                selectedObjectsMaterial.RemoveAt(index);
                            }
                        }
                    }
                    else
                    {	// Clicks in void.
                        if (!multipleSelect)
                            deselectAll();
                    }
                }

                else if (Input.GetKeyDown(KeyCode.F))
                {    // Front view.
                    // Translate works in the camera's local space, so the camera ends 15 units
                    // behind the target along its current facing, with its rotation unchanged.
                    // With nothing selected, F does nothing.
                    Vector3 dirFromBack = new Vector3(0, 0, -15);
                    GameObject selec;
                    // If 1 is selected.
                    if (selectedObjects.Count == 1)
                    {
                        selec = (GameObject)selectedObjects[0];
                        this.transform.position = selec.transform.position;
                        orbitVector.transform.position = selec.transform.position;
                        this.transform.Translate(dirFromBack);
                    }
                    // If multiple is selected.
                    else if (selectedObjects.Count > 1)
                    {
                        // Calculates an average center of mass.
                        selec = (GameObject)selectedObjects[0];
                        Vector3 av = selec.transform.position;
                        for (int i = 1; i < selectedObjects.Count; i++)
                        {
                            selec = (GameObject)selectedObjects[i];
                            // Sum of positions, divided by their count below. Example: x at 0, 0 and 6 gives 2.
                            av = av + selec.transform.position;
                        }
                        av = av / selectedObjects.Count;
                        this.transform.position = av;
                        orbitVector.transform.position = av;
                        this.transform.Translate(dirFromBack);
                    }
                }

            }
        }

        void deselectAll()
        {
            // Restores each object from the material at the same index, then empties both lists.
            for (int x = 0; x < selectedObjects.Count; x++)
            {
                GameObject gameObj = (GameObject)selectedObjects[x];
                gameObj.GetComponent<Renderer>().sharedMaterial = (Material)selectedObjectsMaterial[x];
            }

            selectedObjects.Clear();
            selectedObjectsMaterial.Clear();
        }
    }
}
