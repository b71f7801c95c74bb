/*
 * Shares the owner's camera direction and position through the prediction system. On the owner,
 * GetFinalInput samples PlayerCameraMovement into nullable input fields. Simulate copies whichever
 * fields are present into the state, and UpdateView writes that state onto the camera transform on
 * non-owners, so each remote copy follows the owner's view. Destroying this identity also destroys
 * the camera.
 */
using PurrNet;
using PurrNet.Prediction;
using UnityEngine;

public class PlayerCameraData : PredictedIdentity<PlayerCameraData.Input, PlayerCameraData.State>
{
    PlayerCameraMovement playerCameraMovement;

    protected override void LateAwake()
    {
        playerCameraMovement = GetComponent<PlayerCameraMovement>();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (playerCameraMovement)
            playerCameraMovement.DestroyCamera();
    }

    public void SpectateCamera()
    {
    }

    protected override void UpdateView(State viewState, State? verified)
    {
        // The owner's camera is driven locally, so only remote copies apply the synced state.
        if (isOwner)
            return;

        if (playerCameraMovement && playerCameraMovement.cameraTransform)
        {
            // Skips the zero vector from GetInitialState, which carries no direction to face.
            if (viewState.CameraForward != Vector3.zero)
            {
                playerCameraMovement.cameraTransform.forward = viewState.CameraForward;
            }
            playerCameraMovement.cameraTransform.position = viewState.CameraPosition;
        }
    }

    protected override void Simulate(Input input, ref State state, float delta)
    {
        // Null fields mean no input was sampled, and the state then keeps its previous values.
        if (input.CameraForward != null)
        {
            state.CameraForward = input.CameraForward.Value;
        }

        if (input.CameraPosition != null)
        {
            state.CameraPosition = input.CameraPosition.Value;
        }
    }

    protected override void GetFinalInput(ref Input input)
    {
        // Input is sampled only when an owner is set and a camera movement component was found;
        // otherwise both fields stay null.
        if (owner.HasValue && playerCameraMovement != null)
        {
            input.CameraForward = playerCameraMovement.forward;
            input.CameraPosition = playerCameraMovement.cameraTransform.position;
        }
    }

    protected override State GetInitialState()
    {
        return new State
        {
            CameraForward = Vector3.zero,
            CameraPosition = Vector3.zero
        };
    }
    public struct Input : IPredictedData
    {
        public Vector3? CameraForward;
        public Vector3? CameraPosition;
        public void Dispose()
        {
        }
    }

    public struct State : IPredictedData<State>
    {
        public Vector3 CameraForward;
        public Vector3 CameraPosition;
        public void Dispose()
        {
        }

        /// <summary>
        /// Component-wise arithmetic on both vectors. For example, Scale with b = 0.5 halves
        /// CameraForward and CameraPosition.
        /// </summary>
        public State Add(State a, State b)
        {
            State r = a;

            r.CameraForward = a.CameraForward + b.CameraForward;
            r.CameraPosition = a.CameraPosition + b.CameraPosition;
            return r;
        }

        public State Negate(State a)
        {
            State r = a;

            r.CameraForward = -a.CameraForward;
            r.CameraPosition = -a.CameraPosition;

            return r;
        }

        public State Scale(State a, float b)
        {
            State r = a;

            r.CameraForward = a.CameraForward * b;
            r.CameraPosition = a.CameraPosition * b;
            return r;
        }
    }
}
