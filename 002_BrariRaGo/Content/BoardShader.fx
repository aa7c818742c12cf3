// BoardShader: the Go board, lit by a point light (or the cursor's ring light while
// scoring), darkened where the stones' shadow map is closer to the light.
// (Placeholder written for the port. On DesktopGL, stubs/ContentTools' PlainEffectProcessor
// keeps these parameters and draws with one plain shader instead of the functions below.)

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
    MinFilter = Linear;
    MagFilter = Linear;
    MipFilter = Linear;
};

sampler ShadowSampler = sampler_state
{
    Texture = <ShadowMap>;
    MinFilter = Point;
    MagFilter = Point;
    AddressU = Clamp;
    AddressV = Clamp;
};

struct VertexOutput
{
    float4 Position : POSITION0;
    float2 TexCoord : TEXCOORD0;
    float3 WorldPosition : TEXCOORD1;
    float4 LightPosition : TEXCOORD2;
};

VertexOutput BoardVS(float4 position : POSITION0, float2 texCoord : TEXCOORD0)
{
    VertexOutput output;
    float4 worldPosition = mul(position, World);
    output.Position = mul(mul(worldPosition, View), Projection);
    output.TexCoord = texCoord;
    output.WorldPosition = worldPosition.xyz;
    output.LightPosition = mul(position, WorldLightViewProjection);
    return output;
}

float4 BoardPS(VertexOutput input) : COLOR0
{
    float2 shadowCoord = input.LightPosition.xy / input.LightPosition.w * float2(0.5, -0.5) + 0.5;
    float distanceToLight = length(LightPosition - input.WorldPosition);
    float shadow = tex2D(ShadowSampler, shadowCoord).r * FarClip < distanceToLight - 0.01 ? 0.5 : 1;
    float ring = LightRadius > 0 ? saturate(1 - abs(distanceToLight - LightRadius) * 20) : 0;
    float light = (AmbientLight + LightIntensity * 0.04 + ring) * shadow;
    return float4(tex2D(TextureSampler, input.TexCoord).rgb * light, 1);
}

technique Board
{
    pass Pass0
    {
        VertexShader = compile vs_2_0 BoardVS();
        PixelShader = compile ps_2_0 BoardPS();
    }
}
