// BoardShader: the Go board, lit by a point light (or the cursor's ring light while
// scoring), darkened where the stones' shadow map is closer to the light.
// (Placeholder written for the port. On DesktopGL, stubs/ContentTools' PlainEffectProcessor
// keeps these parameters and draws with the plain technique below.)

float4x4 World;
float4x4 View;
float4x4 Projection;
float4x4 WorldLightViewProjection;
float3 LightPosition;
float LightIntensity = 5;
float AmbientLight = 0.8;
float FarClip = 4;
float LightRadius = 0;
texture Texture;
texture ShadowMap;

sampler TextureSampler = sampler_state
{
    Texture = <Texture>;
};

struct VertexOutput
{
    float4 Position : POSITION0;
    float2 TexCoord : TEXCOORD0;
};

VertexOutput PlainVS(float4 position : POSITION0, float2 texCoord : TEXCOORD0)
{
    VertexOutput output;
    output.Position = mul(mul(mul(position, World), View), Projection);
    output.TexCoord = texCoord;
    return output;
}

float4 PlainPS(VertexOutput input) : COLOR0
{
    float4 color = tex2D(TextureSampler, input.TexCoord);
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
