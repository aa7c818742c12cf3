/*
 * Draws a 3D Go scene with the XNA Framework API: the board, dojo walls, a floor quad, every stone
 * and a cursor, lit by one light and shadowed through a depth map. Initialize must run before any
 * renderer is built, and SetGoban before Render draws anything. Render computes the cursor's world
 * position, builds the depth map only when none is cached, then draws board, scene, floor, stones
 * and cursor in that order with effect parameters chosen by the Playing or Scoring state. The
 * cached map, the marks and the "current" effect fields persist between frames until
 * InvalidateBoardState, ClearMarks or SetGoban change them.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace BrariRa.Go
{
    /// <summary>
    /// Board Renderer draws the Go board at the specified board state.
    /// </summary>
    public class BoardRenderer
    {
        /// STATIC PROPERTIES / CONSTRUCTOR

        private static Game game;
        /// <summary>
        /// Shared instance created by Initialize; it keeps its goban and marks between hand-outs,
        /// and only its shadow map is dropped.
        /// </summary>
        private static BoardRenderer ReusableBoardRenderer = null;

        /// <summary>
        /// Stores the game first because the constructor reads game.Content and
        /// game.GraphicsDevice, then builds the shared instance.
        /// </summary>
        public static void Initialize(Game game)
        {
            BoardRenderer.game = game;
            ReusableBoardRenderer = new BoardRenderer();
        }

        /// <summary>
        /// The shared instance has its cached depth map cleared so the next Render rebuilds
        /// shadows; with no shared instance, each call builds a new renderer that loads its own
        /// content.
        /// </summary>
        public static BoardRenderer GetReusableBoardRenderer()
        {
            if (ReusableBoardRenderer != null)
            {
                ReusableBoardRenderer.InvalidateBoardState();
                return ReusableBoardRenderer;
            }
            else
            {
                return new BoardRenderer();
            }
        }

        /// <summary>
        /// Light at (2, 2, 0); every effect gets it at construction, and Playing mode also uses it
        /// as the eye of the shadow light view.
        /// </summary>
        public static readonly Vector3 PointLightSource = (2f * Vector3.UnitY + 2f * Vector3.UnitX);
        public static readonly float PointSourceIntensity = 5f;
        /// <summary>
        /// Ring light settings for Scoring; the radius is scaled by 9 / board size, so 9x9 keeps
        /// 0.12, 13x13 gets about 0.083 and 19x19 about 0.057.
        /// </summary>
        public static readonly float RingSourceIntensity = 0.005f;
        public static readonly float RingSourceRadius = 0.12f;

        /// <summary>
        /// Quarter-turn field of view with aspect 1, matching the square shadow target, used for
        /// the point light in Playing mode.
        /// </summary>
        public static readonly Matrix PlayingLightsProjection
            = Matrix.CreatePerspectiveFieldOfView((float)Math.PI / 2, 1f, 0.001f, ShadowMapSize);

        /// <summary>
        /// Field of view of 0.99π (about 178 degrees), so the light looking straight down from the
        /// cursor covers nearly the whole half-space below it.
        /// </summary>
        public static readonly Matrix ScoringLightsProjection
            = Matrix.CreatePerspectiveFieldOfView((float)Math.PI * 0.99f, 1f, 0.001f, ShadowMapSize);

        /// <summary>
        /// Gives this renderer its own ContentManager over the game's service provider and root
        /// directory, so the assets loaded here belong to this instance; light values that never
        /// change are set on the effects once here.
        /// </summary>
        public BoardRenderer()
        {
            content = new ContentManager(game.Content.ServiceProvider, game.Content.RootDirectory);
            boardModel = content.Load<Model>("board_2");
            stoneModel = content.Load<Model>("go stone 3");
            ringModel = content.Load<Model>("cursor");
            boardTex9 = content.Load<Texture2D>("board_texture_9x9");
            boardTex13 = content.Load<Texture2D>("board_texture_13x13");
            boardTex19 = content.Load<Texture2D>("board_texture");
            stoneTexWhite = content.Load<Texture2D>("stone_texture_SphereForrest");
            stoneTexBlack = content.Load<Texture2D>("stone_texture_black");

            sceneModel = content.Load<Model>("Dojoflatcolor");
            sceneTexture = content.Load<Texture2D>("Dojo_Cube.009");
            dojoGlowMap = content.Load<Texture2D>("DojoGlowMap");
            floorGlowMap = content.Load<Texture2D>("fade");

            // AmbientLight, LightIntensity, World, Texture and GlowMap are overwritten each frame
            // in Render; only LightPosition and FarClip stay as set here.
            sceneEffect = content.Load<Effect>("SceneShader");
            sceneEffect.Parameters["LightPosition"].SetValue(PointLightSource);
            sceneEffect.Parameters["FarClip"].SetValue(DepthMapFarClip);
            sceneEffect.Parameters["AmbientLight"].SetValue(AmbientLight);
            sceneEffect.Parameters["LightIntensity"].SetValue(PointSourceIntensity);
            sceneEffect.Parameters["Texture"].SetValue(sceneTexture);
            sceneEffect.Parameters["GlowMap"].SetValue(dojoGlowMap);

            // Read with XNA's row-vector order, leftmost first: the dojo mesh is centred on its
            // bounding sphere, turned about 90 degrees around X, stretched 8 times along Y, then
            // lifted 14.8 and moved 4 back along Z.
            sceneWorldMatrix
                = Matrix.CreateTranslation(-sceneModel.Meshes[0].BoundingSphere.Center)
                * Matrix.CreateRotationX(1.5704963f)
                * Matrix.CreateScale(1, 8, 1)
                * Matrix.CreateTranslation(0, 14.8f, -4f);
            sceneEffect.Parameters["World"].SetValue(sceneWorldMatrix);

            // SHADOW MAP INIT
            stoneShadowDepthMapper = content.Load<Effect>("StoneShadowDepthMapper");
            stoneShadowDepthMapper.Parameters["LightPosition"].SetValue(PointLightSource);
            stoneShadowDepthMapper.Parameters["FarClip"].SetValue(DepthMapFarClip);
            // Square ShadowMapSize target without mipmaps, given the back buffer's depth format so
            // stones drawn into it are depth-tested against each other; GetDepthMap returns this
            // same object.
            lightTarget = new RenderTarget2D(BoardRenderer.game.GraphicsDevice,
                ShadowMapSize, ShadowMapSize, false, SurfaceFormat.Color,
                BoardRenderer.game.GraphicsDevice.PresentationParameters.DepthStencilFormat);

            // INITIALIZE OBJECT MEMBERS 
            goban = null;
            // Holds at most one mark per location; MarkStones overwrites an existing entry.
            markedStones = new Dictionary<BoardLocation, MarkType>();
            stoneEffect = content.Load<Effect>("AlphaChangeShader");
            stoneEffect.Parameters["LightPosition"].SetValue(PointLightSource);
            stoneEffect.Parameters["AmbientLight"].SetValue(AmbientLight);
            stoneEffect.Parameters["LightIntensity"].SetValue(PointSourceIntensity);
            boardEffect = content.Load<Effect>("BoardShader");
            boardEffect.Parameters["LightPosition"].SetValue(PointLightSource);
            boardEffect.Parameters["LightIntensity"].SetValue(PointSourceIntensity);
            boardEffect.Parameters["AmbientLight"].SetValue(AmbientLight);
            boardEffect.Parameters["FarClip"].SetValue(DepthMapFarClip);
            stoneEffectRingLight = content.Load<Effect>("AlphaChangeRingLightShader");
            stoneEffectRingLight.Parameters["LightPosition"].SetValue(PointLightSource);
            stoneEffectRingLight.Parameters["LightIntensity"].SetValue(RingSourceIntensity);
            stoneEffectRingLight.Parameters["AmbientLight"].SetValue(AmbientLight);
            stoneEffectRingLight.Parameters["LightRadius"].SetValue(RingSourceRadius);

            ringEffect = content.Load<Effect>("LuminescentShader");
            // currentBoardEffect is assigned only boardEffect anywhere in this class; the stone
            // and cursor choices are reassigned in Render.
            currentStoneEffect = stoneEffect;
            currentBoardEffect = boardEffect;
            currentCursorEffect = stoneEffect;

            // FLOOR STUFF!

            // generating the flooring from vertices
            int vertsPerRow = 2;
            // With 2 vertices per row the floor is one quad: 4 vertices, 2 triangles and 6
            // indices, spanning -1..1 on X and Z at height 0 with a grid step of 2 / (2 - 1) = 2.
            floorVertices = new VertexPositionNormalTexture[vertsPerRow * vertsPerRow];
            int quadsPerRow = vertsPerRow - 1;
            // Quads per row squared, times 2 triangles, times 3 indices: 1 * 2 * 1 * 3 = 6.
            floorIndices = new int[quadsPerRow * 2 * quadsPerRow * 3];
            float gridIncrementWidth = 2f / (vertsPerRow - 1);
            float gridIncrementHeight = gridIncrementWidth;
            int floorIndexCounter = 0;
            for (int i = 0; i < vertsPerRow; i++)
            {
                for (int j = 0; j < vertsPerRow; j++)
                {
                    // Vertex (i, j) sits at x = -1 + 2i, z = -1 + 2j with UV (j, -i); for example
                    // i = 1, j = 0 gives index 1, position (1, 0, -1) and UV (0, -1).
                    floorVertices[getIndex(i, j, vertsPerRow)] = new VertexPositionNormalTexture(
                        new Vector3(-1 + (i * gridIncrementWidth), 0, -1 + (j * gridIncrementHeight)),
                        Vector3.Up, new Vector2((j * gridIncrementHeight) / 2, -i * gridIncrementWidth / 2));

                    // generating the indices for all but the last row
                    if (i < vertsPerRow - 1 && j < vertsPerRow - 1)
                    {
                        // Each quad splits into (i,j),(i+1,j+1),(i,j+1) and
                        // (i,j),(i+1,j),(i+1,j+1), which here are indices 0,3,2 and 0,1,3; the
                        // floor is drawn with culling off, so winding does not hide either
                        // triangle.
                        floorIndices[floorIndexCounter] = getIndex(i, j, vertsPerRow);
                        floorIndices[floorIndexCounter + 1] = getIndex(i + 1, j + 1, vertsPerRow);
                        floorIndices[floorIndexCounter + 2] = getIndex(i, j + 1, vertsPerRow);
                        floorIndexCounter += 3;

                        floorIndices[floorIndexCounter + 0] = getIndex(i, j, vertsPerRow);
                        floorIndices[floorIndexCounter + 1] = getIndex(i + 1, j, vertsPerRow);
                        floorIndices[floorIndexCounter + 2] = getIndex(i + 1, j + 1, vertsPerRow);
                        floorIndexCounter += 3;
                    }
                }
            }

            // Scaling by 35 stretches the floor to -35..35 on X and Z, and it is then lowered
            // 0.192 below the origin.
            floorMatrix = Matrix.CreateScale(35f) * Matrix.CreateTranslation(0, -0.192f, 0);

            floorTex = content.Load<Texture2D>("floor");
        }

        /// <summary>
        /// Index of the vertex in column x of row z, with rows laid out along z: z * VerticesPerRow
        /// + x.
        /// </summary>
        private int getIndex(int x, int z, int VerticesPerRow)
        {
            return z * VerticesPerRow + x;
        }

        /// <summary>
        /// A null array is ignored and an empty one changes nothing; each location gets the given
        /// mark, replacing whatever mark it had.
        /// </summary>
        public void MarkStones(BoardLocation[] formation, MarkType mark)
        {
            if (formation == null) return;

            for (int i = 0; i < formation.Length; i++)
            {
                if (markedStones.ContainsKey(formation[i]))
                {
                    markedStones[formation[i]] = mark;
                }
                else
                {
                    markedStones.Add(formation[i], mark);
                }
            }
        }

        public void ClearMarks()
        {
            markedStones.Clear();
        }

        /// <summary>
        /// The goban is stored and marks cleared before the size check, so an unsupported size
        /// throws with those already changed; the cached depth map is left alone here and is
        /// dropped only by InvalidateBoardState.
        /// </summary>
        public void SetGoban(Goban newGoban)
        {
            goban = newGoban;
            ClearMarks();
            switch (goban.size)
            {
                case 9:
                    transformerMode = TransformerMode.Board9x9;
                    boardTex = boardTex9;
                    // stoneHeight is how far the cursor is lifted over an occupied point or in
                    // Scoring mode, a little smaller on larger boards.
                    stoneHeight = 0.055f;
                    break;
                case 13:
                    transformerMode = TransformerMode.Board13x13;
                    boardTex = boardTex13;
                    stoneHeight = 0.0525f;
                    break;
                case 19:
                    transformerMode = TransformerMode.Board19x19;
                    boardTex = boardTex19;
                    stoneHeight = 0.05f;
                    break;
                default:
                    throw (new Exception("Set unknown boardsize"));
            }
        }

        /// <summary>
        /// Makes the next Render rebuild the depth map; in Scoring mode the map is drawn from the
        /// cursor position, so it stays tied to where the cursor was when it was built.
        /// </summary>
        public void InvalidateBoardState()
        {
            shadowMap = null;
        }

        /// <summary>
        /// Does nothing until SetGoban has been called; cursorColor None skips only the cursor
        /// draw, not the stones.
        /// </summary>
        public void Render(Camera camera, BoardLocation cursorLocation, StoneColor cursorColor, StateType stateType)
        {
            if (goban == null) return;

            // Baseline states for the opaque board pass; culling and blending are changed later
            // for the scene, floor and stones.
            game.GraphicsDevice.RasterizerState = RasterizerState.CullClockwise;
            game.GraphicsDevice.BlendState = BlendState.Opaque;
            game.GraphicsDevice.DepthStencilState = DepthStencilState.Default;

            // figure out where currently selected intersection is in 3d, so I can place spotlight
            Matrix mainStoneMatrix = StoneViewTransformer.GetStoneWorldMatrix(cursorLocation, transformerMode);
            if (stateType == StateType.Playing)
            {
                mainStoneMatrix = Matrix.CreateScale(1.2f) * mainStoneMatrix;
            }

            // Raises the cursor by stoneHeight so it sits over an existing stone, and always in
            // Scoring so the ring floats above the board.
            if (stateType == StateType.Scoring || goban[cursorLocation].IsOccupied)
            {
                mainStoneMatrix *= Matrix.CreateTranslation(stoneHeight * Vector3.Up);
            }

            // Taking the origin through the cursor matrix gives its world position, used as the
            // light position in Scoring.
            Vector3 cursorModelLocation = Vector3.Transform(Vector3.Zero, mainStoneMatrix);

            // Create shadow map
            if (shadowMap == null)
            {
                // Must run before the Clear below, since it switches to the shadow target and back
                // to the back buffer.
                shadowMap = GetDepthMap(camera, stateType, cursorModelLocation);
            }

            game.GraphicsDevice.Clear(Color.Black);

            // Render scene with ShadowMap
            // Board

            Matrix boardWorldMatrix = BoardViewTransformer.GetBoardWorldMatrix(transformerMode);

            // Because the Scoring branch overwrites LightRadius, LightPosition, LightIntensity and
            // AmbientLight on the same effect, the Playing branch has to set all of them back each
            // frame.
            if (stateType == StateType.Playing)
            {
                currentBoardEffect = boardEffect;
                Matrix boardLightView = Matrix.CreateLookAt(PointLightSource, Vector3.Zero, Vector3.Up);
                boardEffect.Parameters["WorldLightViewProjection"].SetValue(
                    boardWorldMatrix * boardLightView * PlayingLightsProjection);
                boardEffect.Parameters["LightRadius"].SetValue(0);
                boardEffect.Parameters["LightPosition"].SetValue(PointLightSource);
                boardEffect.Parameters["LightIntensity"].SetValue(PointSourceIntensity);
                boardEffect.Parameters["AmbientLight"].SetValue(AmbientLight);
            }
            else
            {
                // The light looks straight down from the cursor, so UnitZ is the up vector;
                // Vector3.Up would be parallel to the view direction and CreateLookAt could not
                // build a basis from it.
                Matrix boardLightView = Matrix.CreateLookAt(cursorModelLocation, cursorModelLocation + Vector3.Down, Vector3.UnitZ);
                currentBoardEffect.Parameters["WorldLightViewProjection"].SetValue(
                    boardWorldMatrix * boardLightView * ScoringLightsProjection);
                currentBoardEffect.Parameters["LightPosition"].SetValue(cursorModelLocation);
                // For a 13x13 board this is 0.12 * 9 / 13 ≈ 0.083.
                currentBoardEffect.Parameters["LightRadius"].SetValue(RingSourceRadius * (9f / goban.size));
                currentBoardEffect.Parameters["LightIntensity"].SetValue(RingSourceIntensity);
                currentBoardEffect.Parameters["AmbientLight"].SetValue(DimAmbientLight);
            }

            // These bindings are repeated inside RenderModelWithEffect.
            game.GraphicsDevice.SetVertexBuffer(boardModel.Meshes[0].MeshParts[0].VertexBuffer);
            game.GraphicsDevice.Indices = boardModel.Meshes[0].MeshParts[0].IndexBuffer;

            // WorldLightViewProjection above has to use the same light view and projection as
            // GetDepthMap for the same state, or the board's shadow lookup would not line up with
            // the stored depths.
            currentBoardEffect.Parameters["ShadowMap"].SetValue(shadowMap);
            currentBoardEffect.Parameters["World"].SetValue(boardWorldMatrix);
            currentBoardEffect.Parameters["View"].SetValue(camera.GetViewMatrix());
            currentBoardEffect.Parameters["Projection"].SetValue(camera.GetProjectionMatrix());
            currentBoardEffect.Parameters["Texture"].SetValue(boardTex);
            RenderModelWithEffect(boardModel, currentBoardEffect);


            // DRAW SCENE: WALLS, GLOWS, SIGNS
            game.GraphicsDevice.RasterizerState = RasterizerState.CullNone;

            sceneEffect.Parameters["World"].SetValue(sceneWorldMatrix);
            sceneEffect.Parameters["View"].SetValue(camera.GetViewMatrix());
            sceneEffect.Parameters["Projection"].SetValue(camera.GetProjectionMatrix());
            sceneEffect.Parameters["Texture"].SetValue(sceneTexture);
            sceneEffect.Parameters["GlowMap"].SetValue(dojoGlowMap);

            // Scoring dims the room: ambient drops to 0.8 * 2 / 3 ≈ 0.533 and the point light is
            // switched off.
            if (stateType == StateType.Playing)
            {
                sceneEffect.Parameters["AmbientLight"].SetValue(AmbientLight);
                sceneEffect.Parameters["LightIntensity"].SetValue(PointSourceIntensity);
            }
            else
            {
                sceneEffect.Parameters["AmbientLight"].SetValue(DimAmbientLight);
                sceneEffect.Parameters["LightIntensity"].SetValue(0f);
            }

            RenderModelWithEffect(sceneModel, sceneEffect);


            // FLOOR
            sceneEffect.Parameters["World"].SetValue(floorMatrix);
            sceneEffect.Parameters["Texture"].SetValue(floorTex);
            sceneEffect.Parameters["GlowMap"].SetValue(floorGlowMap);
            foreach (EffectPass pass in sceneEffect.CurrentTechnique.Passes)
            {
                pass.Apply();

                // Triangle count is 6 / 3 = 2.
                game.GraphicsDevice.DrawUserIndexedPrimitives<VertexPositionNormalTexture>(PrimitiveType.TriangleList,
                    floorVertices, 0, floorVertices.Length, floorIndices, 0, floorIndices.Length / 3);
            }


            // Back to clockwise culling for the stone meshes.
            game.GraphicsDevice.RasterizerState = RasterizerState.CullClockwise;


            // Playing mode uses the point-lit stone effect; Scoring uses the ring-light effect,
            // whose position and radius follow the cursor every frame while its intensity and
            // ambient come from the constructor.
            if (stateType == StateType.Playing)
            {
                currentStoneEffect = stoneEffect;
            }
            else
            {
                currentStoneEffect = stoneEffectRingLight;
                currentStoneEffect.Parameters["LightPosition"].SetValue(cursorModelLocation);
                currentStoneEffect.Parameters["LightRadius"].SetValue(RingSourceRadius * (9f / goban.size));
            }


            // Non-premultiplied blending lets the alpha parameter make dead-marked stones and the
            // cursor see-through.
            game.GraphicsDevice.BlendState = BlendState.NonPremultiplied;

            // set stones
            game.GraphicsDevice.SetVertexBuffer(stoneModel.Meshes[0].MeshParts[0].VertexBuffer);
            game.GraphicsDevice.Indices = stoneModel.Meshes[0].MeshParts[0].IndexBuffer;

            // One location object is reused for every point; coordinates are 1-based, so i and j
            // run 0..size-1 and map to 1..size.
            BoardLocation boardLocation = new BoardLocation(1, 1);
            for (int i = 0; i < goban.size; i++)
            {
                for (int j = 0; j < goban.size; j++)
                {
                    boardLocation.LetterCoordinate = i + 1;
                    boardLocation.NumberCoordinate = j + 1;

                    // Empty points draw nothing.
                    if (goban[boardLocation] == IntersectionState.Empty)
                        continue;

                    // Set opacity depending on alphaMap value
                    if (markedStones.ContainsKey(boardLocation) && markedStones[boardLocation] == MarkType.Dead)
                    {
                        currentStoneEffect.Parameters["alpha"].SetValue(MarkedStoneAlpha);
                        if (game.GraphicsDevice.DepthStencilState.DepthBufferWriteEnable)
                            game.GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
                    }
                    else
                    {
                        if (!game.GraphicsDevice.DepthStencilState.DepthBufferWriteEnable)
                            game.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
                        currentStoneEffect.Parameters["alpha"].SetValue(1f);
                    }


                    // Both flags are false for unmarked and dead stones, and at most one is true
                    // since a location holds one mark.
                    currentStoneEffect.Parameters["CrossMark"].SetValue(markedStones.ContainsKey(boardLocation)
                        && markedStones[boardLocation] == MarkType.Cross);
                    currentStoneEffect.Parameters["CircleMark"].SetValue(markedStones.ContainsKey(boardLocation)
                        && markedStones[boardLocation] == MarkType.Circle);

                    // Any occupied point that is not White is drawn with the black texture.
                    Texture2D stoneTexture = goban[boardLocation] == IntersectionState.White 
                        ?  stoneTexWhite : stoneTexBlack;

                    // Stones use the plain, unscaled and unlifted matrix; only the cursor gets the
                    // scale and lift.
                    Matrix stoneMatrix = StoneViewTransformer.GetStoneWorldMatrix(boardLocation, transformerMode);
                    currentStoneEffect.Parameters["World"].SetValue(stoneMatrix);
                    currentStoneEffect.Parameters["View"].SetValue(camera.GetViewMatrix());
                    currentStoneEffect.Parameters["Projection"].SetValue(camera.GetProjectionMatrix());
                    currentStoneEffect.Parameters["Texture"].SetValue(stoneTexture);

                    RenderModelWithEffect(stoneModel, currentStoneEffect);
                }
            }

            // set cursor
            if (game.GraphicsDevice.DepthStencilState.DepthBufferWriteEnable)
                game.GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;


            Model cursor = null;
            // In Playing mode the cursor reuses stoneEffect, which still holds the last stone's
            // alpha and marks, so alpha, texture and both mark flags are all set here.
            if (stateType == StateType.Playing)
            {
                currentCursorEffect = stoneEffect;
                currentCursorEffect.Parameters["alpha"].SetValue(CursorAlpha);
                currentCursorEffect.Parameters["Texture"].SetValue(cursorColor == StoneColor.White ?
                    stoneTexWhite : stoneTexBlack);
                currentCursorEffect.Parameters["CrossMark"].SetValue(false);
                currentCursorEffect.Parameters["CircleMark"].SetValue(false);
                cursor = stoneModel;
            }
            else // StateType.Scoring
            {
                // In Scoring mode the ring model is drawn with the luminescent effect, which only
                // needs its three matrices.
                currentCursorEffect = ringEffect;
                cursor = ringModel;
            }
            currentCursorEffect.Parameters["World"].SetValue(mainStoneMatrix);
            currentCursorEffect.Parameters["View"].SetValue(camera.GetViewMatrix());
            currentCursorEffect.Parameters["Projection"].SetValue(camera.GetProjectionMatrix());
            if (cursorColor != StoneColor.None)
                RenderModelWithEffect(cursor, currentCursorEffect);


            // Restores default depth and opaque blending for whatever draws after this call.
            game.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            game.GraphicsDevice.BlendState = BlendState.Opaque;
        }


        /// <summary>
        /// Draws the depth of every stone, as seen from the light, into lightTarget; the board and
        /// cursor are not drawn into it. The viewport is saved because switching render targets
        /// resets it, and the target itself is returned, so the cached shadowMap is the same
        /// texture that the next rebuild overwrites.
        /// </summary>
        private Texture2D GetDepthMap(Camera camera, StateType stateType, Vector3 cursorLocation)
        {
            // Draw Shadowmap
            Viewport storeVp = game.GraphicsDevice.Viewport;

            game.GraphicsDevice.SetRenderTarget(lightTarget);
            // White fills every channel to its highest value before any stone is drawn.
            game.GraphicsDevice.Clear(Color.White);

            BoardLocation boardLocation = new BoardLocation(1, 1);
            for (int i = 0; i < goban.size; i++)
            {
                for (int j = 0; j < goban.size; j++)
                {
                    boardLocation.LetterCoordinate = i + 1;
                    boardLocation.NumberCoordinate = j + 1;

                    if (goban[boardLocation] == IntersectionState.Empty)
                        continue;

                    Matrix stoneMatrix = StoneViewTransformer.GetStoneWorldMatrix(boardLocation, transformerMode);
                    stoneShadowDepthMapper.Parameters["World"].SetValue(stoneMatrix);

                    Matrix lightView = Matrix.Identity;
                    Matrix lightProjectionMatrix = Matrix.Identity;

                    // Same light view and projection per state as Render uses for the board's
                    // WorldLightViewProjection.
                    if (stateType == StateType.Playing)
                    {
                        lightView = Matrix.CreateLookAt(PointLightSource, Vector3.Zero, Vector3.Up);
                        lightProjectionMatrix = PlayingLightsProjection;
                    }
                    else // StateType.Scoring
                    {
                        lightView = Matrix.CreateLookAt(cursorLocation, cursorLocation + Vector3.Down, Vector3.UnitZ);
                        lightProjectionMatrix = ScoringLightsProjection;
                    }

                    // The shader's light position must match the eye of the view above: the fixed
                    // light in Playing, the cursor in Scoring.
                    stoneShadowDepthMapper.Parameters["LightPosition"].SetValue(
                        stateType == StateType.Playing ? PointLightSource : cursorLocation);
                    stoneShadowDepthMapper.Parameters["WorldLightViewProjection"].SetValue(
                        stoneMatrix * lightView * lightProjectionMatrix);

                    RenderModelWithEffect(stoneModel, stoneShadowDepthMapper);
                }
            }

            // Returning to the back buffer before the saved viewport is put back.
            game.GraphicsDevice.SetRenderTarget(null);
            game.GraphicsDevice.Viewport = storeVp;

            return lightTarget;
        }

        /// <summary>
        /// Binds and draws only Meshes[0].MeshParts[0] of the model, applying every pass of the
        /// effect's current technique in turn; every model in this class is drawn as that one part.
        /// </summary>
        private void RenderModelWithEffect(Model model, Effect effect)
        {
            ModelMeshPart mmp = model.Meshes[0].MeshParts[0];
            game.GraphicsDevice.SetVertexBuffer(mmp.VertexBuffer);
            game.GraphicsDevice.Indices = mmp.IndexBuffer;

            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();

                game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, mmp.VertexOffset, 0,
                    mmp.NumVertices, mmp.StartIndex, mmp.PrimitiveCount);
            }
        }

        /// <summary>
        /// INSTANCE MEMBERS 
        /// </summary>
        public const float CursorAlpha = 0.7f;
        public const float MarkedStoneAlpha = 0.5f;

        /// <summary>
        /// Width and height of the square shadow target; both light projections also use it as
        /// their far plane.
        /// </summary>
        public const int ShadowMapSize = 4192;
        /// <summary>
        /// Passed to the shaders as FarClip.
        /// </summary>
        public const float DepthMapFarClip = 4;
        public const float AmbientLight = 0.8f;
        /// <summary>
        /// 0.8 * 2 / 3 ≈ 0.533, used for the board and scene in Scoring mode.
        /// </summary>
        public const float DimAmbientLight = AmbientLight * 2 / 3;

        private Dictionary<BoardLocation, MarkType> markedStones;
        private Goban goban;
        private ContentManager content;
        private TransformerMode transformerMode;
        private Matrix sceneWorldMatrix;

        private Model boardModel;
        private Model stoneModel;
        private Model ringModel;
        private Model sceneModel;

        private Texture2D boardTex9;
        private Texture2D boardTex13;
        private Texture2D boardTex19;
        private Texture2D stoneTexWhite;
        private Texture2D stoneTexBlack;
        /// <summary>
        /// Null means the next Render rebuilds it; otherwise it is the same object as lightTarget.
        /// </summary>
        private Texture2D shadowMap;
        private Texture2D sceneTexture;
        private Texture2D floorTex; //floor
        private Texture2D dojoGlowMap;
        private Texture2D floorGlowMap;
        /// <summary>
        /// One of the three board textures, picked by SetGoban from the board size.
        /// </summary>
        private Texture2D boardTex;

        private RenderTarget2D lightTarget;

        private readonly VertexPositionNormalTexture[] floorVertices;
        private readonly int[] floorIndices;
        private readonly Matrix floorMatrix;

        private Effect stoneEffect;
        private Effect boardEffect;
        private Effect stoneEffectRingLight;
        /// <summary>
        /// The "current" effect fields hold whichever effect Render chose for the present state and
        /// keep it between frames.
        /// </summary>
        private Effect currentCursorEffect;
        private Effect ringEffect;   // for score tallying
        private Effect currentStoneEffect;
        private Effect currentBoardEffect;
        private Effect stoneShadowDepthMapper;
        private Effect sceneEffect; //floor
        /// <summary>
        /// Set by SetGoban: 0.055, 0.0525 or 0.05 for 9, 13 and 19 lines.
        /// </summary>
        private float stoneHeight;
    }
}
