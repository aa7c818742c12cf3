// StoneShadowDepthMapper: renders the stones' distance from the light into the shadow map.
// (Placeholder written for the port. On DesktopGL, stubs/ContentTools' PlainEffectProcessor
// keeps these parameters and draws with the plain technique below.)

float4x4 World;
float4x4 WorldLightViewProjection;
float3 LightPosition;
float FarClip = 4;

struct VertexOutput
{
    float4 Position : POSITION0;
    float2 TexCoord : TEXCOORD0;
};

VertexOutput PlainVS(float4 position : POSITION0, float2 texCoord : TEXCOORD0)
{
    VertexOutput output;
    output.Position = mul(position, WorldLightViewProjection);
    output.TexCoord = texCoord;
    return output;
}

float4 PlainPS(VertexOutput input) : COLOR0
{
    float4 color = float4(1, 1, 1, 1);
    return color;
}

technique Plain
{
    pass Pass0
    {
        VertexShader = compile vs_2_0 PlainVS();
        PixelShader = compile ps_2_0 PlainPS();
    }
}
