// StoneShadowDepthMapper: renders the stones' distance from the light into the shadow map.
// (Placeholder written for the port. On DesktopGL, stubs/ContentTools' PlainEffectProcessor
// keeps these parameters and draws with one plain shader instead of the functions below.)

float4x4 World;
float4x4 WorldLightViewProjection;

float3 LightPosition;
float FarClip = 4;

struct VertexOutput
{
    float4 Position : POSITION0;
    float3 WorldPosition : TEXCOORD0;
};

VertexOutput DepthVS(float4 position : POSITION0)
{
    VertexOutput output;
    output.Position = mul(position, WorldLightViewProjection);
    output.WorldPosition = mul(position, World).xyz;
    return output;
}

float4 DepthPS(VertexOutput input) : COLOR0
{
    float depth = length(LightPosition - input.WorldPosition) / FarClip;
    return float4(depth, depth, depth, 1);
}

technique DepthMap
{
    pass Pass0
    {
        VertexShader = compile vs_2_0 DepthVS();
        PixelShader = compile ps_2_0 DepthPS();
    }
}
